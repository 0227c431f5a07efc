/*
 * Numbers the signature request stages from 1, so a default value of 0 matches no named status.
 */
namespace MemberAccess.Core.Models.Documents
{
    public enum SignatureRequestStatus
    {
        PendingCreation = 1,
        PendingSignature = 2,
        Downloading = 3,
        Complete = 4,
        Cancelled = 5
    }
}
