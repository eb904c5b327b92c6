namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Folder for policy status files and the agency used last, kept as JSON in the Setting table.
    /// </summary>
    public class PolicyStatusSetting
    {
        public string SaveToFolder { get; set; }
        public string LastAgencyUsed { get; set; }
    }
}
