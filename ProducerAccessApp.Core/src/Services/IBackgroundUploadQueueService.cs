using System.Linq;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services
{
    //The BlobCache sort of handles caching to a queue, but doesn't allow retrieving
    //and removing an item from the queue atomically. You have to retrieve the first item,
    //and then remove it, which doesn't guarantee we get the same item
    public interface IBackgroundUploadQueueService
    {
        /// <summary>
        /// Adds an item to the upload queue; the queue is not retrieved and removed atomically, so
        /// uploads must tolerate an item being seen twice.
        /// </summary>
        Task AddItemAsync<T>(T item);
        /// <summary>
        /// Returns whether the queued items uploaded.
        /// </summary>
        Task<bool> TryUploadItemsAsync();
        Task StartBackgroundUpload();
    }
}
