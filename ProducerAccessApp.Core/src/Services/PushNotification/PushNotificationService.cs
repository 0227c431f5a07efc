/*
 * Keeps the device's push registration, made of the token, push service and device id, in the
 * local cache store, and uploads it to the server when a user is logged in. The methods share two
 * cache entries: the registration itself and a flag recording whether it reached the server.
 * SaveRegistrationAsync stores a changed registration and uploads it immediately when logged in.
 * EnsureRegistrationUploadedAsync resends the stored one. RemoveRegistrationAsync deletes it on
 * the server and then clears both entries. Server calls use a lazily built Refit client, and their
 * failures are logged rather than thrown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MemberAccess.Core.Models.Device;
using MemberAccess.Core.Models.PushNotification;
using MvvmCross.Platform.Logging;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.RestApi.PushNotification;
using ProducerAccessApp.Core.Security;
using ProducerAccessApp.Core.Services.Device;
using Refit;

namespace ProducerAccessApp.Core.Services.PushNotification
{
    public class PushNotificationService : IPushNotificationService
    {
        private readonly IRestApiConfig _restConfig;
        private readonly ICacheStore _cacheStore;
        private readonly ISecurityService _securityService;
        private readonly IDeviceRegistrationService _deviceRegistrationService;
        private readonly IMvxLog _log;

        private IPushNotificationRegistrationApi _pushRegistrationApi;

        private const string _pushRegistrationKey = "com.cyleria.memberaccess.PushNotificationService.Registration";
        /// <summary>
        /// The flag is set to false whenever a changed registration is saved and to true after each
        /// successful upload. No method in this class reads it.
        /// </summary>
        private const string _pushRegistrationUploadedKey = "com.cyleria.memberaccess.PushNotificationService.RegistrationUploaded";
        
        public PushNotificationService(
            IRestApiConfig restConfig, 
            ICacheStore cacheStore,
            ISecurityService securityService,
            IDeviceRegistrationService deviceRegistrationService,
            IMvxLogProvider logProvider)
        {
            _restConfig = restConfig;
            _cacheStore = cacheStore;
            _securityService = securityService;
            _deviceRegistrationService = deviceRegistrationService;
            _log = logProvider.GetLogFor<PushNotificationService>();


        }

        /// <summary>
        /// Builds the registration with the device id from DeviceRegistrationService, which creates
        /// and persists that id on first use.
        /// </summary>
        public async Task SaveRegistrationAsync(string registrationToken, PushService pushService)
        {
            var currentDevice = await _deviceRegistrationService.GetDeviceInfoAsync().ConfigureAwait(false);

            var registration = new PushRegistration
            {
                RegistrationToken = registrationToken,
                PushService = pushService,
                DeviceId = currentDevice.Id
            };

            // compare with existing registration info
            var existingRegistration = await GetRegistrationAsync().ConfigureAwait(false);
            // Only a missing registration, a new token or a different device id leads to a save.
            // The push service is not compared, so a call that changes only the push service
            // leaves the stored registration unchanged.
            if (existingRegistration == null ||
                existingRegistration.RegistrationToken != registration.RegistrationToken ||
                existingRegistration.DeviceId != registration.DeviceId)
            {
                // The flag is reset first, so it stays false if the local save or the upload below
                // fails. This write is outside the try blocks, so its own failure propagates.
                await _cacheStore.InsertObjectAsync(_pushRegistrationUploadedKey, false);
                // save info to device local storage
                try
                {
                    await _cacheStore.InsertObjectAsync(_pushRegistrationKey, registration);
                }
                catch (Exception e)
                {
                    _log.ErrorException("error saving push registration to device", e);
                }

                // if logged in, save info to server now
                try
                {
                    // When no user is logged in, the registration is kept only locally, and
                    // EnsureRegistrationUploadedAsync can send it later.
                    if (await _securityService.IsLoggedInAsync())
                    {
                        await GetPushRegistrationApi().SavePushRegistration(registration).ConfigureAwait(false);
                        await _cacheStore.InsertObjectAsync(_pushRegistrationUploadedKey, true);
                    }
                }
                catch (Exception e)
                {
                    _log.ErrorException("failed to upload registration", e);
                }
            }
        }

        /// <summary>
        /// The callers in this class treat a null result as having no registration.
        /// </summary>
        public async Task<PushRegistration> GetRegistrationAsync()
        {
            var item = await _cacheStore.GetObjectAsync<PushRegistration>(_pushRegistrationKey).ConfigureAwait(false);
            return item.Data;
        }

        /// <summary>
        /// Uploads on every call while logged in with a stored registration, without checking
        /// whether it was already uploaded.
        /// </summary>
        public async Task EnsureRegistrationUploadedAsync()
        {
            var registration = await GetRegistrationAsync().ConfigureAwait(false);

            if (await _securityService.IsLoggedInAsync() && 
                registration != null)
            {
                try
                {
                    await GetPushRegistrationApi().SavePushRegistration(registration).ConfigureAwait(false);
                    await _cacheStore.InsertObjectAsync(_pushRegistrationUploadedKey, true);
                }
                catch (Exception e)
                {
                    _log.ErrorException("failed to upload push registration", e);
                }
            }
        }

        public async Task RemoveRegistrationAsync()
        {
            var registration = await GetRegistrationAsync().ConfigureAwait(false);

            if (registration != null)
            {
                try
                {
                    // The cache entries are removed only after the server delete succeeds, so a
                    // failed delete leaves the registration stored for another attempt.
                    await GetPushRegistrationApi().DeletePushRegistration(registration.PushService, registration.RegistrationToken);
                    await _cacheStore.RemoveObjectAsync(_pushRegistrationKey);
                    await _cacheStore.RemoveObjectAsync(_pushRegistrationUploadedKey);
                }
                catch (Exception e)
                {
                    _log.ErrorException("failed to remove push registration", e);
                }
            }
        }

        /// <summary>
        /// Built on first use and reused, with the secure client and base address fixed at
        /// creation.
        /// </summary>
        private IPushNotificationRegistrationApi GetPushRegistrationApi()
        {
            if (_pushRegistrationApi == null)
            {
                var httpClient = _securityService.GetSecureHttpClient();
                httpClient.BaseAddress = new Uri(_restConfig.ApiBase);
                _pushRegistrationApi = RestService.For<IPushNotificationRegistrationApi>(httpClient);
            }

            return _pushRegistrationApi;
        }
    }
}
