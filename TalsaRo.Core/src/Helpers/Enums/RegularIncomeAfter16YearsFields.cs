/*
 * Adds two field keys to the CombinationFields set, numbered 7 and 8 so they follow the base keys;
 * both are built and typed as plain CombinationFields.
 */
namespace TalsaRo.Core.Helpers.Enums
{
    public class RegularIncomeAfter16YearsFields : CombinationFields
    {
        public RegularIncomeAfter16YearsFields(int internalvalue,string name) : base(internalvalue,name)
        {
        }

        public static readonly CombinationFields InvestmentAmount = new CombinationFields(7, "InvestmentAmount");
        public static readonly CombinationFields IncludeDab = new CombinationFields(8, "IncludeDab");
    }
}
