/*
 * Declares asynchronous operations to read device info, register or remove the device
 * registration, and check for deactivation.
 */
using MemberAccess.Core.Models.Device;
using System.Threading.Tasks;

namespace ProducerAccessApp.Core.Services.Device
{
    public interface IDeviceRegistrationService
    {
        Task<DeviceInfo> GetDeviceInfoAsync();
        Task RegisterDeviceAsync();
        Task DeleteRegistrationAsync();
        Task<bool> IsDeactivatedAsync();
    }
}
