namespace TalsaRo.Core.Entities.Rules
{
    /// <summary>
    /// Field names that rule errors are reported against (the same text the other validators use).
    /// </summary>
    public static class PropertyNames
    {
        public const string Doc = "Doc";
        public const string Plan = "Plan";
        public const string HolederDob = "HolederDob";
        public const string Term = "Term";
        public const string Ppt = "Ppt";
        public const string Mode = "Mode";
        public const string Sa = "Sa";
    }
}
