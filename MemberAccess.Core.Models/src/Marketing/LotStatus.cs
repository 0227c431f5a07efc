/*
 * An immutable pair of a status code string and its description, set only through the constructor.
 */
namespace MemberAccess.Core.Models.Marketing
{
    public sealed class LotStatus
    {
        public LotStatus(string status, string description)
        {
            Status = status;
            Description = description;
        }

        public string Status { get; }
        public string Description { get; }
    }
}
