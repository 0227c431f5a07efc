/*
 * Exposes the current MvvmCross view model through a read-only property.
 */
using MvvmCross.Core.ViewModels;

namespace ProducerAccessApp.Core.Services
{
    public interface ICurrentViewModelService
    {
        IMvxViewModel CurrentViewModel { get; }
    }
}
