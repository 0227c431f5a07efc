/*
 * Holds a bale count alongside decimal quality figures such as color, leaf grade, staple, mic,
 * strength, uniformity and percent clean, plus a loan value. It is a plain property bag with no
 * logic or checks.
 */
namespace MemberAccess.Core.Models.Class
{
    public class ClassSummary
    {
        public int BaleCount { get; set; }
        public decimal Color1 { get; set; }
        public decimal Color2 { get; set; }
        public decimal LeafGrade { get; set; }
        public decimal Staple { get; set; }
        public decimal LengthIn100 { get; set; }
        public decimal Mic { get; set; }
        public decimal MicGroup { get; set; }
        public decimal Strength { get; set; }
        public decimal Uniformity { get; set; }
        public decimal PercentClean { get; set; }
        public decimal Loan { get; set; }
    }
}
