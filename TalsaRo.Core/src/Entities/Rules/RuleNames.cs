namespace TalsaRo.Core.Entities.Rules
{
    /// <summary>
    /// Keys of the common plan rules (the same text the other validators use).
    /// </summary>
    public static class RuleNames
    {
        public const string DocNullAndEmpty = "DocNullAndEmpty";
        public const string DocLessThanPlanStartDate = "DocLessThanPlanStartDate";
        public const string GemderMustBeMale = "GemderMustBeMale";
        public const string AgeMoreThan12LB = "AgeMoreThan12LB";
        public const string AgeBetweenMinAgeAndMaxAge = "AgeBetweenMinAgeAndMaxAge";
        public const string TermWithinValidRange = "TermWithinValidRange";
        public const string MaturityUptoAge = "MaturityUptoAge";
        public const string PptWithinValidRange = "PptWithinValidRange";
        public const string PptWithinValidModeRange = "PptWithinValidModeRange";
        public const string SAWithinRange = "SAWithinRange";
        public const string SAMultipleOf = "SAMultipleOf";
    }
}
