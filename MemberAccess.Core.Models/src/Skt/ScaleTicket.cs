/*
 * Describes one scale ticket's weights and bale counts and derives lint, seed and trash turnout
 * from them. It packs the ticket number, crop year, gin code and reversed flag into one long id.
 * ScaleTicketId is recomputed on each read, and SplitScaleTicketId reverses it with division and
 * remainder. The round trip holds only while CropYear and GinCode are below 10,000.
 */
using System;

namespace MemberAccess.Core.Models.Skt
{
    public class ScaleTicket
    {
        // Factors to convert string scale ticket components into a 64-bit integers
        private const long ScaleTicketMult = 1000000000;        // 10 digits  , when ScaleTicketNo is shifted by 1B
        private const long CropYearMult    = 100000;            //  5 digits  , when CropYear is shifted by       100,000
        private const long GinCodeMult     = 10;                //  1 digit   , when GinCode is shifted by 10
        private const long ReversedMult    = 1;                 //  1 digit

        /// <summary>
        /// Example: ticket 321, CropYear 5, GinCode 123, reversed gives 321,000,000,000 + 500,000 +
        /// 1,230 + 1 = 321,000,501,231.
        /// </summary>
        public long ScaleTicketId { get => ScaleTicketNo * ScaleTicketMult + CropYear * CropYearMult + GinCode * GinCodeMult + (IsReversed ? ReversedMult : 0); }

        public static void SplitScaleTicketId(long scaleTicketId, out int cropYear, out int ginCode, out int scaleTicketNo, out bool reversed)
        {
            scaleTicketNo = (int)(scaleTicketId                        / ScaleTicketMult);
            cropYear      = (int)((scaleTicketId % ScaleTicketMult)    / CropYearMult);
            ginCode       = (int)((scaleTicketId % CropYearMult)       / GinCodeMult);
            // Only a last digit of exactly 1 decodes as reversed; any other digit decodes as not
            // reversed.
            reversed      =       (scaleTicketId % GinCodeMult)        / ReversedMult == 1;
        }

        public int CropYear { get; set; }
        public int GinCode { get; set; }
        public int ScaleTicketNo { get; set; }
        public bool IsReversed { get; set; }

        public DateTime GinningDate { get; set; }

        public int LoadCount { get; set; }
        public int NetWeight { get; set; }
        public int LintWeight { get; set; }
        public int SeedWeight { get; set; }
        public int RegularBaleCount { get; set; }
        public int RemnantBaleCount { get; set; }
        public int BuildUpBaleCount { get; set; }
        public int VoidBaleCount { get; set; }

        /// <summary>
        /// Each part's share of NetWeight is rounded to two places, and a zero NetWeight returns 0
        /// instead of dividing. Example: net 1,000, lint 350 and seed 550 give 35 and 55.
        /// </summary>
        public double LintTurnoutPercentage { get { return (NetWeight == 0) ? 0 : Math.Round((double)LintWeight / NetWeight * 100.0, 2); } }
        public double SeedTurnoutPercentage { get { return (NetWeight == 0) ? 0 : Math.Round((double)SeedWeight / NetWeight * 100.0, 2); } }
        /// <summary>
        /// Trash is what lint and seed leave of 100 (10 in the example above) and is not rounded
        /// again.
        /// </summary>
        public double TrashTurnoutPercentage { get { return (NetWeight == 0) ? 0 : 100.0 - LintTurnoutPercentage - SeedTurnoutPercentage; } }


        public decimal BalanceDueGin { get; set; }
    }
}
