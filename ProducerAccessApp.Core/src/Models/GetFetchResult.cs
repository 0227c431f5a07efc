/*
 * Extends GetResult with flags for cache origin and a failed fetch.
 */
namespace ProducerAccessApp.Core.Models
{
    public class GetFetchResult<T> : GetResult<T>
    {
        public bool FromCache { get; set; }
        public bool FetchError { get; set; }
    }
}
