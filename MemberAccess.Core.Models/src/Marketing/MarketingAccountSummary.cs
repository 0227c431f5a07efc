/*
 * Extends BaseAccount, so it inherits the packed AccountId and the crop year, gin, account and lot
 * fields. It adds marketing details: lot type and status objects, a batch sequence number, title
 * and marketable flags, a bale count, and average quality and price figures.
 */
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Documents;

namespace MemberAccess.Core.Models.Marketing
{
    public class MarketingAccountSummary: BaseAccount
    {
        public LotType LotType { get; set; }

        public LotStatus LotStatus { get; set; }

        public long BatchSeqNo { get; set; }

        public bool ElectronicTitleFlag { get; set; }

        public bool Marketable { get; set; }

        public int BaleCount { get; set; }

        public decimal AvgColor1 { get; set; }
        public decimal AvgColor2 { get; set; }

        public decimal AvgLeafGrade { get; set; }

        public decimal AvgStaple { get; set; }

        public decimal AvgMic { get; set; }

        public decimal AvgStrength { get; set; }

        public decimal AvgLoanPrice { get; set; }
        
        public decimal AvgLrrPrice { get; set; }        
    }
}
