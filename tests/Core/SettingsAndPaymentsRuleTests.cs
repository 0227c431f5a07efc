/*
 * Checks the payments service, the settings services and the notification-extras handler against a
 * fake server. Server is the HTTP handler behind the client it hands out, so every request a
 * service makes comes back through it. Each test sets Answer to choose a reply, or sets it to null
 * for a network failure. Payments are checked for order and for a cache kept per producer and
 * filter, and settings updates must report Failed or Completed while reads throw. Notification
 * extras are filtered before they reach the open service, which is registered in a freshly reset
 * Mvx container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.WebView;
using MemberAccess.Core.Models.Settings;
using MemberAccess.Core.Models.Settings.Alerts;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Logging;
using ProducerAccessApp.Core.Models;
using ProducerAccessApp.Core.Persistance;
using ProducerAccessApp.Core.RestApi;
using ProducerAccessApp.Core.Security;
using ProducerAccessApp.Core.Security.Models;
using ProducerAccessApp.Core.Services.Invoicing;
using ProducerAccessApp.Core.Services.PushNotification;
using ProducerAccessApp.Core.Services.Settings;
using ProducerAccessApp.Droid.Extensions;
using Stubs.Device;
using Xunit;

namespace ProducerAccessApp.Tests.Core
{
    /// <summary>Rules under the check register, settings, logout and push: the payments cache and order, settings failures, the notification payload.</summary>
    public class SettingsAndPaymentsRuleTests
    {
        /// <summary>A signed-in client whose server answers with Answer (null: the network is down).</summary>
        private class Server : HttpMessageHandler, ISecurityService, IRestApiConfig
        {
            public Func<HttpRequestMessage, HttpResponseMessage> Answer;
            /// <summary>
            /// Answer is read on every send, so changing it mid-test changes the next reply.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
                Answer == null ? Task.FromException<HttpResponseMessage>(new HttpRequestException("offline")) : Task.FromResult(Answer(request));
            /// <summary>
            /// Passing false for disposeHandler means disposing a client leaves this shared handler
            /// usable for the next one.
            /// </summary>
            public HttpClient GetSecureHttpClient() => new HttpClient(this, false) { BaseAddress = new Uri(ApiBase) };
            public string ApiBase => "http://server.test/api";
            public IWebView WebView { get; set; }
            public Task<OidcClientOptions> GetClientOptionsAsync() => null;
            public Task<OidcClientOptions> GetClientOptionsAsync(IWebView webview) => null;
            public Task<LoginResult> LoginAsync() => null;
            public Task<bool> IsLoggedInAsync() => Task.FromResult(true);
            public Task<LoginToken> GetLoginTokenAsync() => null;
            public Task SetLoginTokenAsync(LoginToken token) => null;
            public Task LogoutAsync() => null;
        }

        /// <summary>
        /// Builds a 200 reply with a UTF-8 JSON body.
        /// </summary>
        private static HttpResponseMessage Json(string json) => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json") };

        [Fact]
        public async Task Payments_NewestPaidFirst_CachedPerProducer()
        {
            // A new temp data folder means the CacheStore starts with nothing cached.
            DeviceState.DataDirectory = Path.Combine(Path.GetTempPath(), "pa-pay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DeviceState.DataDirectory);
            var server = new Server { Answer = r => Json("[{\"checkNo\":1,\"paidDate\":\"2026-01-05\"},{\"checkNo\":2,\"paidDate\":\"2026-03-01\"},{\"checkNo\":3,\"paidDate\":\"2026-02-01\"}]") };
            var service = new PaymentsService(new CacheStore(), server, server);
            // Payments come back newest paid date first: 1 March (check 2), then 1 February (3),
            // then 5 January (1).
            Assert.Equal(new[] { 2, 3, 1 }, (await service.GetPaymentsAsync("1")).Select(p => p.CheckNo));
            await service.GetPaymentsAsync("12", checkType: 3);

            // With the network down, producer 1's unfiltered list comes from the cache in the same
            // order. Producer 12 was only fetched with check type 3, so its unfiltered list is
            // empty, as are producer 123 and producer 1 with check type 2. The cache key covers
            // producer and filter, ids sharing a prefix do not match, and a miss yields an empty
            // list, not an error.
            server.Answer = null;
            Assert.Equal(new[] { 2, 3, 1 }, (await service.GetPaymentsAsync("1")).Select(p => p.CheckNo));
            Assert.Empty(await service.GetPaymentsAsync("12"));
            Assert.Empty(await service.GetPaymentsAsync("123"));
            Assert.Empty(await service.GetPaymentsAsync("1", checkType: 2));
        }

        [Fact]
        public async Task SettingsUpdates_RefusedOrOffline_AreFailed_ReadsThrow()
        {
            var server = new Server { Answer = r => new HttpResponseMessage(HttpStatusCode.BadRequest) };
            var email = new EmailSettingsService(server);
            var alerts = new AlertsProfileService(server);
            var futures = new FuturesAlertProfileService(server, new MvxTraceLogProvider());

            // The loop runs once with the 400 reply and once with the network down, and both must
            // make every update return Failed and every read throw InvalidOperationException.
            foreach (var answer in new Func<HttpRequestMessage, HttpResponseMessage>[] { server.Answer, null })
            {
                server.Answer = answer;
                Assert.Equal(UploadResult.Failed, await email.UpdateEmailSettings(new EmailSettings { EmailAddress = "a@b.c" }));
                Assert.Equal(UploadResult.Failed, await alerts.UpdateAlertsProfileAsync(new AlertsProfile()));
                Assert.Equal(UploadResult.Failed, await futures.UpdateFuturesAlertProfile(new FuturesAlertProfile()));
                await Assert.ThrowsAsync<InvalidOperationException>(() => email.GetEmailSettings());
                await Assert.ThrowsAsync<InvalidOperationException>(() => alerts.GetAlertsProfileAsync());
                await Assert.ThrowsAsync<InvalidOperationException>(() => futures.GetFuturesAlertProfile());
            }

            // A bare 200 with no body counts as a completed update.
            server.Answer = r => new HttpResponseMessage(HttpStatusCode.OK);
            Assert.Equal(UploadResult.Completed, await email.UpdateEmailSettings(new EmailSettings { EmailAddress = "a@b.c" }));
            Assert.Equal(UploadResult.Completed, await alerts.UpdateAlertsProfileAsync(new AlertsProfile()));
            Assert.Equal(UploadResult.Completed, await futures.UpdateFuturesAlertProfile(new FuturesAlertProfile()));
        }

        private class Opened : INotificationOpenService
        {
            public List<string> Payloads { get; } = new List<string>();
            public Task ProcessNotificationDataAsync(string json) { Payloads.Add(json); return Task.CompletedTask; }
        }

        [Fact]
        public void NotificationExtras_WithoutMvxKeysAndNonStrings_GoToTheOpenService()
        {
            // The class has no constructor, so this test resets the container itself before
            // registering its open service.
            MvxSimpleIoCContainer.Initialize();
            var opened = new Opened();
            Mvx.RegisterSingleton<INotificationOpenService>(opened);

            // Neither an intent with no extras nor one whose only extras are an Mvx key and a
            // non-string value reaches the open service.
            new Android.Content.Intent().HandleNotificationData();
            new Android.Content.Intent().PutExtra("MvxLaunchData", "x").PutExtra("badge", 3).HandleNotificationData();
            Assert.Empty(opened.Payloads);

            // Of mvxRequest, badge and type, only the string type survives, and it is passed on as
            // a one-property JSON object.
            new Android.Content.Intent().PutExtra("mvxRequest", "x").PutExtra("badge", 3).PutExtra("type", "skt").HandleNotificationData();
            var payload = Newtonsoft.Json.Linq.JObject.Parse(opened.Payloads.Single());
            Assert.Equal(new[] { "type" }, payload.Properties().Select(p => p.Name));
            Assert.Equal("skt", (string)payload["type"]);
        }
    }
}
