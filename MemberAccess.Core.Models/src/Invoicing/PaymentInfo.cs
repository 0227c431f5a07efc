/*
 * Describes one check payment: its number, type, status, dates, amount, event and company numbers,
 * statement number, description, field and seed variety.
 */
using System;

namespace MemberAccess.Core.Models.Invoicing
{
    public class PaymentInfo
    {
        public int CheckNo { get; set; }
        public int CheckType { get; set; }
        public string CheckStatusCode { get; set; }
        public string CheckStatusDescription { get; set; }
        public DateTime CheckDate { get; set; }
        public DateTime PaidDate { get; set; }
        public decimal CheckAmount { get; set; }
        /// <summary>
        /// GinCode, AccountNo and LotNo are nullable, so a payment can be recorded without being
        /// tied to one account.
        /// </summary>
        public int? GinCode { get; set; }
        public int? AccountNo { get; set; }
        public int? LotNo { get; set; }
        public string ProducerStatementNo { get; set; }
        public int EventCode { get; set; }
        public int CompanyNo { get; set; }
        public string Description { get; set; }
        public string FieldNo { get; set; }
        public string SeedVariety { get; set; }
    }
}
