/*
 * Messenger message with only a sender; MenuViewModel reloads on receipt.
 */
using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.Messages
{
	public class RefreshMenuMessage : MvxMessage
	{
		public RefreshMenuMessage(object sender)
			: base(sender)
		{
		}
	}
}
