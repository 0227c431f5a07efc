/*
 * Summarises scale ticket weights for one ticket type and derives net weight and turnout
 * percentages from them. It also defines the "S" and "L" ticket type codes as shared strings.
 */
namespace MemberAccess.Core.Models.Skt
{
    public class ScaleTicketSummary
    {
        public string ScaleTicketType { get; set; }
        public int TotalTagCount { get; set; }
        public int GrossWeight { get; set; }
        public int TareWeight { get; set; }
        /// <summary>
        /// Net weight is derived, not stored: gross 5,000 and tare 1,000 give 4,000, and the
        /// turnout figures below divide by this value.
        /// </summary>
        public int NetWeight { get { return GrossWeight - TareWeight; } }

        public int LintWeight { get; set; }
        public int SeedWeight { get; set; }
        public double LintTurnoutPercentage { get { return (NetWeight == 0) ? 0 : System.Math.Round((double)LintWeight / NetWeight * 100.0, 2); } }
        public double SeedTurnoutPercentage { get { return (NetWeight == 0) ? 0 : System.Math.Round((double)SeedWeight / NetWeight * 100.0, 2); } }
        public double TrashTurnoutPercentage { get { return (NetWeight == 0) ? 0 : 100.0 - LintTurnoutPercentage - SeedTurnoutPercentage; } }
    }

    public static class ScaleTicketType{
        public static string Short { get; } = "S";
        public static string Long { get; } = "L";
    }
}
