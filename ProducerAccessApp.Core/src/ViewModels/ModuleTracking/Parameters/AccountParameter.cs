/*
 * Carries the selected account id from the account list to the add call-in screen.
 */
namespace ProducerAccessApp.Core.ViewModels.ModuleTracking.Parameters
{
    public class AccountParameter 
    {
        public string AccountId { get; set; }
    }
}
