/*
 * Carries one signature request's token, type, status and status description, the time of its last
 * status change, and a widget URL, with no logic.
 */
using System;

namespace MemberAccess.Core.Models.Documents
{
    public class SignatureRequest
    {
        public string Token { get; set; }
        public int Type { get; set; }
        public string TypeDescription { get; set; }
        public SignatureRequestStatus Status { get; set; }
        public string StatusDescription { get; set; }
        public DateTimeOffset StatusTimestamp { get; set; }
        public string WidgetUrl { get; set; }
    }
}
