/*
 * Describes an account and lot, optionally narrowed to a block, that can take module call-ins. It
 * holds the location, module count and default harvest, module and seed variety codes. It also
 * holds finished and eligibility flags with an eligibility description, and the lot type.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class CallInAccount
    {
        /// <summary>
        /// Here AccountId is a string that is set directly, unlike the long AccountId that
        /// BaseAccount and Skt.Account compute from their parts.
        /// </summary>
        public string AccountId { get; set; }
        public int GinCode { get; set; }
        public string GinName { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        public string AccountName { get; set; }
        public byte? BlockNo { get; set; }
        public string BlockDescription { get; set; }
        public int StateNo { get; set; }
        public int CountyNo { get; set; }
        public string FarmNo { get; set; }
        public string StateName { get; set; }
        public string CountyName { get; set; }
        public int ModuleCount { get; set; }
        public string DefaultHarvestTypeCode { get; set; }
        public string DefaultModuleTypeCode { get; set; }
        public string DefaultSeedVarietyCode { get; set; }
        public bool AccountFinished { get; set; }
        public bool IsEligible { get; set; }
        public string EligibilityStatusDescription { get; set; }
        public int LotType { get; set; }
        public string LotTypeDesc { get; set; }
    }
}
