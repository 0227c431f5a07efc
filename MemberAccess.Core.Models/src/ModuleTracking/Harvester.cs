/*
 * A code and description pair for one harvester.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class Harvester
    {
        public string HarvesterCode { get; set; }
        public string Description { get; set; }
    }
}
