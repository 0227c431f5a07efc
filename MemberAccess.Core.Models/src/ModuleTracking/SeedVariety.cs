/*
 * A code and description pair for one seed variety.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class SeedVariety
    {
        public string VarietyCode { get; set; }
        public string Description { get; set; }
    }
}
