/*
 * Names three reporting periods with fixed int values starting at 1.
 */
namespace MemberAccess.Core.Models.Common
{
    public enum SummaryType : int
    {
        Today = 1,
        Yesterday = 2,
        YearToDate = 3
    }
}
