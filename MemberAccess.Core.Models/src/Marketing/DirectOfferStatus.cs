/*
 * States of a direct offer, numbered from 0 so a default value reads as Offered.
 */
namespace MemberAccess.Core.Models.Marketing
{
    public enum DirectOfferStatus
    {
        Offered = 0,
        Accepted = 1,
        Cancelled = 2
    }
}
