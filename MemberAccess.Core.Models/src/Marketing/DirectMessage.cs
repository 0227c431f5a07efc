/*
 * One sequenced message text with its sender display name and an IsSellerMessage flag.
 */
namespace MemberAccess.Core.Models.Marketing
{
    public class DirectMessage
    {
        public int Sequence { get; set; }
        public string Message { get; set; }
        public bool IsSellerMessage { get; set; }
        public string SenderDisplayName { get; set; }
    }
}
