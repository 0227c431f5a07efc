/*
 * A messenger message published after a call-in upload completes, carrying the sender and that
 * account's id.
 */
using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.ViewModels.ModuleTracking.Messages
{
    public class CallInUploadedMessage : MvxMessage
    {
        public CallInUploadedMessage(object sender,string accountId)
            : base(sender)
        {
            AccountId = accountId;
        }

        public string AccountId { get; private set; }
    }
}
