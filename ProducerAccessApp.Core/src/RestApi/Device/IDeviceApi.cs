/*
 * Refit interface for device registration, deletion and deactivation checks; Refit builds the
 * implementation and fills deviceId into the query string. RegisterDevice sends the DeviceInfo as
 * the request body.
 */
using System;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Device;
using Refit;
using System.Net.Http;

namespace ProducerAccessApp.Core.RestApi.Device
{
    [RefitInternalGenerated.Preserve]
    public interface IDeviceApi
    {
        HttpClient Client { get; }

        [Post("/device/v1/Device/RegisterDevice")]
        Task RegisterDevice(DeviceInfo deviceInfo);

        [Delete("/device/v1/Device/DeleteDevice?deviceId={deviceId}")]
        Task DeleteDevice(Guid deviceId);

        [Get("/device/v1/Device/IsDeactivated?deviceId={deviceId}")]
        Task<bool> IsDeactivated(Guid deviceId);
    }
}
