/*
 * Exposes read-only flags for the online state and for whether initialization has completed.
 */
using MvvmCross.Core.ViewModels;

namespace ProducerAccessApp.Core.ViewModels
{
    public interface IOnlineViewModel
    {
        bool Online
        {
            get;
        }

        bool InitializationComplete { get; }
    }
}
