/*
 * Connectivity-aware page model with nothing of its own beyond its base.
 */
using MvvmCross.Core.ViewModels;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Services;

namespace ProducerAccessApp.Core.ViewModels
{
	public class NewsAndInformationViewModel : BaseOnlineViewModel
	{
		public NewsAndInformationViewModel()
		{
		}
	}
}
