/*
 * Records one sequenced, priced bid with its timestamp. IsRejected and IsAccepted are derived from
 * whether the matching nullable timestamp is set, so they cannot be assigned directly.
 */
using System;

namespace MemberAccess.Core.Models.Marketing
{
    public class DirectBid
    {
        public int Sequence { get; set; }
        public decimal Price { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public DateTimeOffset? RejectedTimestamp { get; set; }
        public bool IsRejected => RejectedTimestamp.HasValue;
        public DateTimeOffset? AcceptedTimestamp { get; set; }
        public bool IsAccepted => AcceptedTimestamp.HasValue;

    }
}
