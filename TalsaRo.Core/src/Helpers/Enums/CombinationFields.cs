/*
 * A type-safe enum of field keys: each key pairs an internal number with a name, and ToString
 * returns the name. The base set holds numbers 1 to 6, and the subclass sets add their own keys
 * from 7 on.
 */
namespace TalsaRo.Core.Helpers.Enums
{
    public class CombinationFields
    {
        string _name;

        int _internalValue;

        /// <summary>
        /// Public, so keys can be created outside this class, as the subclass sets do; two keys
        /// built with the same number and name are still different objects.
        /// </summary>
        public CombinationFields(int internalValue, string name)
        {
            _internalValue = internalValue;
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public static readonly CombinationFields All = new CombinationFields(1, "All");
        public static readonly CombinationFields No = new CombinationFields(2, "No");
        public static readonly CombinationFields CalculationDate = new CombinationFields(3, "CalculationDate");
        public static readonly CombinationFields CombinationPlan = new CombinationFields(4, "CombinationPlan");
        public static readonly CombinationFields HolderName = new CombinationFields(5, "HolderName");
        public static readonly CombinationFields IncomeTaxRate = new CombinationFields(6, "IncomeTaxRate");
    }
}
