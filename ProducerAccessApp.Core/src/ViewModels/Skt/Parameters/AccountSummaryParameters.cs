/*
 * Adds a summary type to the account id so the scale tickets view opens on the period the summary
 * showed.
 */
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Skt;

namespace ProducerAccessApp.Core.ViewModels.Skt.Parameters {
  public class AccountSummaryParameters : AccountParameters {
    public AccountSummaryParameters() {}

    protected AccountSummaryParameters(long accountId, SummaryType summaryType)
      : base(accountId) {
      SummaryType = summaryType;
    }

    public SummaryType SummaryType { get; set; }

    /// <summary>
    /// Only the account's id and the given type are kept.
    /// </summary>
    public static AccountSummaryParameters FromAccountSummary(Account account, SummaryType summaryType) {
      return new AccountSummaryParameters(
        account.AccountId,
        summaryType);
    }
  }
}
