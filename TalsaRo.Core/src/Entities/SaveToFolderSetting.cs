namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Folder where downloaded policy files are saved, kept as JSON in the Setting table.
    /// </summary>
    public class SaveToFolderSetting
    {
        public string SaveToFolder { get; set; }
    }
}
