/*
 * Wraps data of type T, starting at default(T), with an optional cache timestamp.
 */
using System;

namespace ProducerAccessApp.Core.Models
{
    public class GetResult<T>
    {
        public GetResult()
        {
            Data = default(T);
        }

        public T Data { get; set; }
        public DateTimeOffset? CachedTimestamp { get; set; }
    }
}
