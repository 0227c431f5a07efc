using MvvmCross.Plugins.Messenger;

namespace ProducerAccessApp.Core.Messages
{
	/// <summary>
	/// Sent when the signing page closes; the signature request list reloads on it.
	/// </summary>
	public class RefreshSignatureRequestListMessage : MvxMessage
	{
		public RefreshSignatureRequestListMessage(object sender)
			: base(sender)
		{
		}
	}
}
