/*
 * Messenger message that carries only its sender and no other data.
 */
using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.Messages
{
	public class StartBackgroundUploadMessage : MvxMessage
	{
		public StartBackgroundUploadMessage(object sender)
			: base(sender)
		{
		}
	}
}
