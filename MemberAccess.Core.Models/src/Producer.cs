/*
 * Identifies a producer by id, name and last four tax id digits, with module info and call-in
 * flags.
 */
namespace MemberAccess.Core.Models
{
    public class Producer
    {
        public string ProducerId { get; set; }
        public string Name { get; set; }
        public string TaxIdLastFour { get; set; }
        public bool ShowModuleInfo { get; set; }
        public bool AllowModuleCallIn { get; set; }
    }
}
