/*
 * Messenger notice carrying a newly added text number, as a string, to subscribers.
 */
using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.ViewModels.Settings.Messages
{
	public class TextNumberAddedMessage : MvxMessage
	{
		public TextNumberAddedMessage(object sender, string number) : base(sender)
		{
			Number = number;
		}

		public string Number { get; set; }
	}
}
