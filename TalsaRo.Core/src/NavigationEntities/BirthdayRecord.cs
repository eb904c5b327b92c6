using System;

namespace TalsaRo.Core.NavigationEntities
{
    /// <summary>
    /// Two records are equal when Name and Dob match; Date, Age and Days are ignored.
    /// </summary>
    public class BirthdayRecord
    {
        public string Name { get; set; }
        public string FamilyName { get; set; }
        public DateTime Dob { get; set; }
        public DateTime Date { get; set; }
        public int Age { get; set; }
        public int Days { get; set; }

        public override bool Equals(Object entity)
        {
            return entity != null && entity is BirthdayRecord && this == (BirthdayRecord)entity;
        }
        public override int GetHashCode()
        {
            // The hash uses the same fields as equality, with zero for a null Name.
            return Name != null ? (Name + Dob.ToString(Constants.DATEFORMAT)).GetHashCode() : 0;
        }

        public static bool operator ==(BirthdayRecord x, BirthdayRecord y)
        {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(x, null) && Object.ReferenceEquals(y, null))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
            {
                return false;
            }

            // A null Name is compared like any other value, as GetHashCode tolerates it.
            if (string.Equals(x.Name, y.Name) == false || x.Dob.Equals(y.Dob) == false)
                return false;

            return true;
        }

        public static bool operator !=(BirthdayRecord x, BirthdayRecord y)
        {
            return !(x == y);
        }
    }
}
