/*
 * Base view model that opens the menu or navigates by URL.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Navigation;
using MvvmCross.Platform;

namespace ProducerAccessApp.Core.ViewModels
{
	public class BaseMenuViewModel : MvxViewModel
	{
		public void ShowMenu()
		{
			// The navigation service is resolved from the Mvx container on each call.
			Mvx.Resolve<IMvxNavigationService>().Navigate<MenuViewModel>();
		}

		public void NavigateToUrl(string url)
		{
			Mvx.Resolve<IMvxNavigationService>().Navigate(url);
		}
	}
}
