/*
 * A code and description pair for one harvest type.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class HarvestType
    {
        public string TypeCode { get; set; }
        public string Description { get; set; }
    }
}
