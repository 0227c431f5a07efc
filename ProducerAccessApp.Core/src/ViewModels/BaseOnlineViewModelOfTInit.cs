/*
 * Same connectivity and initialization-state base as the non-generic version, but for view models
 * that receive a TInit navigation parameter.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.Connectivity;
using MvvmCross.Core.Navigation;

namespace ProducerAccessApp.Core.ViewModels
{

	public abstract class BaseOnlineViewModel<TInit> : MvxViewModel<TInit>, IOnlineViewModel
	{
		bool _initializationComplete;

		protected BaseOnlineViewModel()
		{
			// Raises Online's change on every connectivity event so views bound to it refresh.
			CrossConnectivity.Current.ConnectivityChanged += (sender, e) => RaisePropertyChanged(nameof(Online));
		}

		public bool Online => CrossConnectivity.Current.IsConnected;

		public bool InitializationComplete
		{
			get { return _initializationComplete; }
			protected set { SetProperty(ref _initializationComplete, value); }
		}

		public void ShowMenu()
		{
			Mvx.Resolve<IMvxNavigationService>().Navigate<MenuViewModel>();
		}
	}
}
