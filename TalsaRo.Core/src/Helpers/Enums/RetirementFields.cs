/*
 * Adds retirement field keys to the CombinationFields set, numbered 7 to 12 after the base set's 1
 * to 6.
 */
namespace TalsaRo.Core.Helpers.Enums
{
    public class RetirementFields : CombinationFields
    {
        /// <summary>
        /// Passes straight through to the base constructor; the keys below are created with the
        /// CombinationFields constructor instead.
        /// </summary>
        protected RetirementFields(int internalvalue, string name) : base(internalvalue, name)
        {
        }

        public static readonly CombinationFields StartAge = new CombinationFields(7, "StartAge");
        public static readonly CombinationFields EndAge = new CombinationFields(8, "EndAge");
        public static readonly CombinationFields Amount = new CombinationFields(9, "Amount");
        public static readonly CombinationFields Inflation = new CombinationFields(10, "Inflation");
        public static readonly CombinationFields ProposeMinPolicy = new CombinationFields(11, "ProposeMinPolicy");
        public static readonly CombinationFields IncludeDab = new CombinationFields(12, "IncludeDab");
    }
}
