/*
 * Reports module progress for an account, lot and optional block: the gin, location, scale ticket
 * number and module count. It also holds the weighed count with total weight, the ginned count,
 * and the number of modules ahead.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class ModuleInfoSummary
    {
        public int GinCode { get; set; }
        public string GinName { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        public byte? BlockNo { get; set; }
        public string AccountName { get; set; }
        public string BlockDescription { get; set; }
        public int SktNo { get; set; }
        public int StateNo { get; set; }
        public int CountyNo { get; set; }
        public string FarmNo { get; set; }
        public string StateName { get; set; }
        public string CountyName { get; set; }
        public int ModuleCount { get; set; }
        public int WeighedModuleCount { get; set; }
        public int TotalModuleWeight { get; set; }
        public int GinnedModuleCount { get; set; }
        /// <summary>
        /// ModulesInFront is nullable and sits beside its own ShowModulesInFront flag, so the two
        /// are set independently.
        /// </summary>
        public int? ModulesInFront { get; set; }
        public bool ShowModulesInFront { get; set; }
    }
}
