/*
 * Holds one equity amount for an amount type, with the type's description and an int DisplayOrder.
 */
namespace MemberAccess.Core.Models.Equity
{
    public class EquityTypeBalance
    {
        public string AmountType { get; set; }
        public string AmountTypeDescription { get; set; }
        public decimal EquityAmount { get; set; }
        public int DisplayOrder { get; set; }
    }
}
