/*
 * Base for items stored per producer, keyed by producer ID.
 */
namespace ProducerAccessApp.Core.Models
{
    public abstract class StoredProducerItem
    {
        public string ProducerId { get; set; }
    }
}
