/*
 * Producer-keyed stored item that carries a module tracking call-in.
 */
using MemberAccess.Core.Models.ModuleTracking;

namespace ProducerAccessApp.Core.Models
{
    public class StoredProducerCallIn : StoredProducerItem
    {
        public CallIn CallIn { get; set; }
    }
}
