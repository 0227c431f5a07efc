/*
 * Identifies this device to the server by a locally persisted GUID, and uses it to register the
 * device, delete its registration or check whether it is deactivated. Each public call first
 * resolves the GUID through the cache store, which creates and saves one on first use, so later
 * calls send the same id. Server calls go through a lazily built Refit client over the security
 * service's HTTP client. Server failures are logged rather than thrown, but failures while reading
 * or saving the GUID still reach the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Device;
using MvvmCross.Platform.Logging;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.RestApi.Device;
using ProducerAccessApp.Core.Security;
using Refit;

namespace ProducerAccessApp.Core.Services.Device
{
    public class DeviceRegistrationService : IDeviceRegistrationService
    {
        private readonly IRestApiConfig _restConfig;
        private readonly ICacheStore _cacheStore;
        private readonly ISecurityService _securityService;
        private readonly IMvxLog _log;

        /// <summary>
        /// Cache key under which the device GUID is persisted. Changing it would make existing
        /// installs generate and send a new id.
        /// </summary>
        private const string _deviceGuidKey = "com.cyleria.memberaccess.DeviceRegistrationService.DeviceGuid";

        private IDeviceApi _deviceApi;


        public DeviceRegistrationService(
            IRestApiConfig restConfig, 
            ICacheStore cacheStore, 
            ISecurityService securityService,
            IMvxLogProvider logProvider)
        {
            _restConfig = restConfig;
            _cacheStore = cacheStore;
            _securityService = securityService;
            _log = logProvider.GetLogFor<DeviceRegistrationService>();
        }

        /// <summary>
        /// Combines the persisted GUID with the app version, OS version and platform from the
        /// device info plugin. PushNotificationService also calls this to get the device id.
        /// </summary>
        public async Task<DeviceInfo> GetDeviceInfoAsync()
        {
            var guid = await GetDeviceGuidAsync();
            return new DeviceInfo
            {
                Id = guid,
                AppVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion,
                OsVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version,
                Platform = GetDevicePlatform()
            };
        }

        public async Task RegisterDeviceAsync()
        {
            var info = await GetDeviceInfoAsync();

            // Only the server call is guarded, so an exception from resolving the GUID above still
            // propagates.
            try
            {
                await DeviceApi.RegisterDevice(info);
            }
            catch (Exception e)
            {
                _log.ErrorException("Device registration failed", e);
            }
        }

        public async Task DeleteRegistrationAsync()
        {
            var guid = await GetDeviceGuidAsync();
            try
            {
                await DeviceApi.DeleteDevice(guid);
            }
            catch (Exception e)
            {
                _log.ErrorException("Failed to delete device registration", e);
            }
        }

        public async Task<bool> IsDeactivatedAsync()
        {
            var guid = await GetDeviceGuidAsync();
            try
            {
                return await DeviceApi.IsDeactivated(guid);
            }
            catch (Exception e)
            {
                _log.ErrorException("Unable to check activation status", e);
            }
            // Reached only when the check throws, so a failed check reports the device as not
            // deactivated.
            return false;
        }

        private async Task<Guid> GetDeviceGuidAsync()
        {
            // the Guid is created when the service is first called and stored in the local device for future use
            var deviceGuid = (await _cacheStore.GetObjectAsync<Guid>(_deviceGuidKey)).Data;
            // default(Guid) is treated as no stored id, so a fresh GUID is generated and saved for
            // all later calls.
            if (deviceGuid == default(Guid))
            {
                deviceGuid = Guid.NewGuid();
                await _cacheStore.InsertObjectAsync(_deviceGuidKey, deviceGuid);
            }
            return deviceGuid;
        }

        private MemberAccess.Core.Models.Device.Platform GetDevicePlatform()
        {
            var devicePlatform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform;
            // Any platform other than iOS, including unrecognised ones, is reported as Android.
            return devicePlatform == Plugin.DeviceInfo.Abstractions.Platform.iOS  ? 
                MemberAccess.Core.Models.Device.Platform.iOS : 
                MemberAccess.Core.Models.Device.Platform.Android;
        }

        private IDeviceApi DeviceApi
        {
            get
            {
                // Built on first use and reused afterwards, so the secure client and base address
                // captured at that moment stay fixed for this instance.
                if (_deviceApi == null)
                {
                    var httpClient = _securityService.GetSecureHttpClient();
                    httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                    _deviceApi = RestService.For<IDeviceApi>(httpClient);
                }

                return _deviceApi;
            }
        }
    }
}
