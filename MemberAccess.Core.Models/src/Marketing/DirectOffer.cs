/*
 * Describes an offer on a marketing account, holding the current buyer and seller bids, a futures
 * price and a message list. AcceptedBid is worked out from the bids on its first read and then
 * cached, and IsSold reads it.
 */
using System.Collections.Generic;

namespace MemberAccess.Core.Models.Marketing
{
    public class DirectOffer
    {
        private List<DirectMessage> _messages;
        /// <summary>
        /// This flag is set on the first read of AcceptedBid or IsSold and is never cleared. Bids
        /// changed after that first read are therefore not seen, so set them before reading.
        /// </summary>
        private bool _acceptedBidCached;
        private DirectBid _acceptedBid;

        public int Id { get; set; }

        public string TopPayeeId { get; set; }

        public DirectOfferStatus Status { get; set; }

        public MarketingAccountSummary MarketingAccountSummary { get; set; }

        public decimal FuturesPrice { get; set; }

        public DirectBid CurrentBuyerBid { get; set; }

        public DirectBid CurrentSellerBid { get; set; }

        /// <summary>
        /// Reading creates an empty list when none is set, so callers never get null, and items
        /// they add are kept.
        /// </summary>
        public List<DirectMessage> Messages { get => _messages = _messages ?? new List<DirectMessage>(); set => _messages = value; }

        public bool IsSold => AcceptedBid != null;

        public DirectBid AcceptedBid
        {
            get
            {
                if (!_acceptedBidCached)
                {
                    _acceptedBid = null;

                    // When both bids are accepted, the buyer bid wins.
                    if (CurrentBuyerBid != null && CurrentBuyerBid.IsAccepted)
                    {
                        _acceptedBid = CurrentBuyerBid;
                    }
                    else if (CurrentSellerBid != null && CurrentSellerBid.IsAccepted)
                    {
                        _acceptedBid = CurrentSellerBid;
                    }

                    _acceptedBidCached = true;
                }

                return _acceptedBid;
            }
        }
    }
}
