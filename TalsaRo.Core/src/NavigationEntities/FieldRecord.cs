/*
 * Names a field by column name and full name, both set once in the constructor; identity rests on
 * ColumnName alone.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class FieldRecord
    {
        public FieldRecord(string columnName, string fullName)
        {
            ColumnName = columnName;
            FullName = fullName;
        }
        public string FullName { get;private set; }
        public string ColumnName { get; private set; }
        public override string ToString()
        {
            return ColumnName;
        }
        /// <summary>
        /// Matches any FieldRecord with the same ColumnName, whatever its FullName.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as FieldRecord;
            if (other == null)
                return false;
            return other.ColumnName == ColumnName;
        }
        /// <summary>
        /// Hashes ColumnName to agree with Equals; a null ColumnName gives 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (ColumnName == null)
                return 0;
            return ColumnName.GetHashCode();
        }
    }
}
