/*
 * Adds child-care field keys to the CombinationFields set. Their numbers start at 7 to follow the
 * base set's 1 to 6, while the retirement and regular-income sets also start at 7, so a number
 * picks out a field only together with the set it comes from.
 */
namespace TalsaRo.Core.Helpers.Enums
{
    public class ChildCareFields : CombinationFields
    {
        protected ChildCareFields(int internalvalue, string name) : base(internalvalue, name)
        {
        }

        /// <summary>
        /// Each key is built with the CombinationFields constructor and typed as CombinationFields,
        /// so it behaves exactly like a base key, and ToString returns the quoted name.
        /// </summary>
        public static readonly CombinationFields ChildName = new CombinationFields(7, "ChildName");
        public static readonly CombinationFields GraduationAge = new CombinationFields(8, "GraduationAge");
        public static readonly CombinationFields GraduationAmount = new CombinationFields(9, "GraduationAmount");
        public static readonly CombinationFields PostGraduationAge = new CombinationFields(10, "PostGraduationAge");
        public static readonly CombinationFields PostGraduationAmount = new CombinationFields(11, "PostGraduationAmount");
        public static readonly CombinationFields MarriageAge = new CombinationFields(12, "MarriageAge");
        public static readonly CombinationFields MarriageAmount = new CombinationFields(13, "MarriageAmount");
        public static readonly CombinationFields BetweenMilestoneAmount = new CombinationFields(14, "BetweenMilestoneAmount");
        public static readonly CombinationFields MinRiskCover = new CombinationFields(15, "MinRiskCover");
        /// <summary>
        /// The other field sets declare their own IncludeDab, numbered 8 and 12; these are separate
        /// objects, and since Equals is not overridden they never compare equal to this one.
        /// </summary>
        public static readonly CombinationFields IncludeDab = new CombinationFields(16, "IncludeDab");
        public static readonly CombinationFields ParentName = new CombinationFields(17, "ParentName");
    }
}
