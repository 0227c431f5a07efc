/*
 * Messenger message that carries only its sender and no other data.
 */
using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.ViewModels.ViewModelMessages
{
	public class LogoutMessage : MvxMessage
	{
		public LogoutMessage(object sender) : base(sender)
		{
		}
	}
}
