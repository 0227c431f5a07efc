/*
 * Carries the id of the account to open; it is passed between account view models in navigation
 * and saved as JSON with them.
 */
using MemberAccess.Core.Models.Skt;

namespace ProducerAccessApp.Core.ViewModels.Skt.Parameters {
  public class AccountParameters {
    public AccountParameters() {}

    protected AccountParameters(long accountId) {
      AccountId = accountId;
    }

    public long AccountId { get; set; }

    public static AccountParameters FromAccount(Account account) {
      return new AccountParameters(account.AccountId);
    }
  }
}
