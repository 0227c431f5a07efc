/*
 * Summarises one producer statement: its account parts, title, event, type, bale count, date,
 * check amount, field, seed variety, and Deferred and Voided flags.
 */
using System;

namespace MemberAccess.Core.Models.Invoicing
{
    public class StatementSummary
    {
        public string ProducerStatementNo { get; set; }
        /// <summary>
        /// Unlike in PaymentInfo, these account parts are non-nullable ints, so a missing part
        /// reads as 0.
        /// </summary>
        public int CropYear { get; set; }
        public int GinCode { get; set; }
        public int AccountNo { get; set; }
        public int LotNo { get; set; }
        public string AccountTitle { get; set; }
        public int EventCode { get; set; }
        public string StatementType { get; set; }
        public int BaleCount { get; set; }
        public DateTime StatementDate { get; set; }
        public bool Deferred { get; set; }
        public decimal CheckAmount { get; set; }
        public string FieldNo { get; set; }
        public string SeedVariety { get; set; }
        public bool Voided { get; set; }
    }
}
