/*
 * An immutable pair of an int lot type and its description, set only through the constructor.
 */
namespace MemberAccess.Core.Models.Marketing
{
    public sealed class LotType
    {
        public LotType(int type, string description)
        {
            Type = type;
            Description = description;
        }

        public int Type { get; }
        public string Description { get; }
    }
}
