/*
 * Base view model that exposes live connectivity as a bindable Online flag. It also lets
 * subclasses publish when their loading has finished.
 */
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.Connectivity;

namespace ProducerAccessApp.Core.ViewModels
{

	public abstract class BaseOnlineViewModel : MvxViewModel, IOnlineViewModel
	{
		bool _initializationComplete;

		protected BaseOnlineViewModel()
		{
			// Online is read live, so its change is announced for the views bound to it.
			CrossConnectivity.Current.ConnectivityChanged += (sender, e) => RaisePropertyChanged(nameof(Online));
		}

		/// <summary>
		/// Not cached: each read asks the connectivity plugin.
		/// </summary>
		public bool Online => CrossConnectivity.Current.IsConnected;

		public bool InitializationComplete
		{
			get { return _initializationComplete; }
			// SetProperty raises a change only when the value differs.
			protected set { SetProperty(ref _initializationComplete, value); }
		}

		public void ShowMenu()
		{
			Mvx.Resolve<IMvxNavigationService>().Navigate<MenuViewModel>();
		}
	}
}
