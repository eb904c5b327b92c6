using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Premium due list filters (modes shown, older dues, all) and sort column, kept as JSON in the Setting table.
    /// </summary>
    public class PremiumDueSetting
    {
        public bool Yly { get; set; }
        public bool Hly { get; set; }
        public bool Qly { get; set; }
        public bool Mly { get; set; }
        public bool MlyEcs { get; set; }
        public bool SSS { get; set; }
        public bool ShowAll { get; set; }
        public bool MoreThan5Years { get; set; }
        public FieldRecord SortColumn { get; set; }
    }
}
