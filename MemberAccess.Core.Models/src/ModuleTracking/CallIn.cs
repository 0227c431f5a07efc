/*
 * Carries one module call-in for an account and lot: module count, harvest, module and seed
 * variety codes, harvester, status flags, notes and a Location.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class CallIn
    {
        public int GinCode { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        /// <summary>
        /// BlockNo is a nullable byte, so null means no block is given and values range from 0 to
        /// 255.
        /// </summary>
        public byte? BlockNo { get; set; }
        public int ModuleCount { get; set; }
        public string HarvestTypeCode { get; set; }
        public string ModuleTypeCode { get; set; }
        public bool SeedBlock { get; set; }
        public bool NeedsTarping { get; set; }
        public string SeedVarietyCode { get; set; }
        public bool CustomHarvested { get; set; }
        public string HarvesterCode { get; set; }
        public bool HarvestComplete { get; set; }
        public string Notes { get; set; }
        public Location Location { get; set; }
    }
}
