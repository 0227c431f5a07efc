/*
 * Hint types a view model hands to the presenter to ask for a navigation change beyond a plain
 * push. Only ClearBackStackHint carries data: its StopAtFirstView flag, which defaults to true;
 * the other three are markers.
 */
using MvvmCross.Core.ViewModels;

namespace ProducerAccessApp.Core.ViewModels.PresentationHints
{
	public class ClearBackStackHint : MvxPresentationHint
	{
		public bool StopAtFirstView { get; set; } = true;

		public ClearBackStackHint()
			: base()
		{}
	}
}

namespace ProducerAccessApp.Core.ViewModels.PresentationHints
{
	public class LoginPresentationHint : MvxPresentationHint
	{

		public LoginPresentationHint()
			: base()
		{}
	}
}

namespace ProducerAccessApp.Core.ViewModels.PresentationHints
{
	public class LoginSuccessfulPresentationHint : MvxPresentationHint
	{

		public LoginSuccessfulPresentationHint()
			: base()
		{}
	}
}

namespace ProducerAccessApp.Core.ViewModels.PresentationHints
{
	public class LogoutPresentationHint : MvxPresentationHint
	{
		
		public LogoutPresentationHint()
			: base()
		{}
	}
}
