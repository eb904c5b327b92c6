/*
 * Wraps a caption string so it can be shown and compared by value: ToString returns the caption,
 * and equality and hashing use the caption alone.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class StringRecord
    {
        public StringRecord(string caption)
        {
            Caption = caption;
        }
        public string Caption { get; set; }

        public override string ToString()
        {
            return Caption;
        }

        public override bool Equals(object obj)
        {
            StringRecord record = obj as StringRecord;
            if (record == null)
            {
                return false;
            }

            return record.Caption == Caption;
        }

        public override int GetHashCode()
        {
            // A null caption hashes to 0, which matches Equals treating two null-caption records
            // as equal.
            if (Caption == null)
                return 0;

            return Caption.GetHashCode();
        }
    }
}
