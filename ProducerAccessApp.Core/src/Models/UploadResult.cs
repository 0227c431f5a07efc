/*
 * Three upload outcomes; Completed is the zero value, so an unset field reads Completed.
 */
namespace ProducerAccessApp.Core.Models
{
    public enum UploadResult
    {
        Completed,
        AddedToOfflineQueue,
        Failed
    }
}
