/*
 * Pairs a policy number with its new MiniPolicy and a remark.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class MiniPolicyChangeRegisterRecord
    {
        public string PolicyNo { get; set; }
        public MiniPolicy NewPolicyRecord { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// True when Remark has text, so the remark can be shown.
        /// </summary>
        public bool RemarkVisible { get { return !string.IsNullOrEmpty(Remark); } }
    }
}
