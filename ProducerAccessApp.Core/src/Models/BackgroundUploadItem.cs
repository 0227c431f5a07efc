/*
 * Pairs a type name with a persistence key for a background upload.
 */
namespace ProducerAccessApp.Core.Models
{
    public class BackgroundUploadItem
    {
        public string TypeName { get; set; }
        public string PersistanceKey { get; set; }
    }
}
