// Stand-in for the producer portal REST API and its OIDC sign-in server (see Program.cs): the routes of the
// core's REST interfaces under /api, the sign-in under /auth, signing pages under /sign. Tests start it in-process.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using MemberAccess.Core.Models;
using MemberAccess.Core.Models.Common;
using MemberAccess.Core.Models.Device;
using MemberAccess.Core.Models.Documents;
using MemberAccess.Core.Models.ModuleTracking;
using MemberAccess.Core.Models.PushNotification;
using MemberAccess.Core.Models.Settings;
using MemberAccess.Core.Models.Settings.Alerts;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server
{
    /// <summary>A running server: its state, and the values for PRODUCER_ACCESS_API / PRODUCER_ACCESS_AUTHORITY.</summary>
    public sealed class RunningServer : IDisposable
    {
        public WebApplication App { get; init; }
        public ServerState State { get; init; }
        public int Port { get; init; }
        public string ApiBase => $"http://127.0.0.1:{Port}{StubServer.ApiPath}";
        public string Authority => $"http://127.0.0.1:{Port}{StubServer.AuthPath}";
        public void Dispose() { App.StopAsync().GetAwaiter().GetResult(); ((IDisposable)App).Dispose(); }
    }

    public static class StubServer
    {
        public const string ApiPath = "/api", AuthPath = "/auth";
        const string MemberKey = "member";

        /// <summary>Starts the server on 127.0.0.1:port (0 picks a free port) with the seed at seedPath or the built-in one.</summary>
        public static RunningServer Start(int port, string seedPath = null)
        {
            var state = ServerState.Load(seedPath);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
            var app = builder.Build();
            MapAuth(app.MapGroup(AuthPath), state);
            MapApi(app.MapGroup(ApiPath).AddEndpointFilter(async (ctx, next) =>
            {
                var member = MemberOf(ctx.HttpContext, state);
                if (member == null) return Results.Unauthorized();
                ctx.HttpContext.Items[MemberKey] = member;
                return await next(ctx);
            }), state);
            MapSigning(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            var bound = new Uri(app.Urls.First()).Port;
            return new RunningServer { App = app, State = state, Port = bound };
        }

        static string MemberOf(HttpContext c, ServerState s)
        {
            var h = c.Request.Headers.Authorization.ToString();
            if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            lock (s.Sync) return s.AccessTokens.GetValueOrDefault(h.Substring(7).Trim());
        }

        static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        static string B64(object o) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(o)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";

        // ---- Sign-in (OIDC code flow). The id token is JWT-shaped but unsigned (alg "none", empty signature part).
        static void MapAuth(RouteGroupBuilder g, ServerState s)
        {
            // The discovery document lists only the issuer and three endpoints. OIDC discovery
            // also requires jwks_uri and the supported response types, subject types and id token
            // signing algorithms, and none of these appear here.
            g.MapGet("/.well-known/openid-configuration", (HttpRequest r) => Results.Json(new
            {
                issuer = Base(r) + AuthPath,
                authorization_endpoint = Base(r) + AuthPath + "/connect/authorize",
                token_endpoint = Base(r) + AuthPath + "/connect/token",
                userinfo_endpoint = Base(r) + AuthPath + "/connect/userinfo"
            }));

            // Signs the seed's member in at once and sends the browser back with a code and the state.
            g.MapGet("/connect/authorize", (string redirect_uri, string state, string nonce) =>
            {
                // Only redirect_uri, state and nonce are read. client_id, response_type and scope
                // go unchecked and no sign-in page is shown, whereas the OIDC code flow requires
                // client_id and response_type and checks redirect_uri against the client's
                // registered ones.
                if (string.IsNullOrEmpty(redirect_uri)) return Results.BadRequest("redirect_uri missing");
                var code = NewToken();
                lock (s.Sync) s.Codes[code] = nonce ?? "";
                var sep = redirect_uri.Contains('?') ? "&" : "?";
                return Results.Redirect($"{redirect_uri}{sep}code={code}&state={Uri.EscapeDataString(state ?? "")}");
            });

            g.MapPost("/connect/token", async (HttpRequest r) =>
            {
                var f = await r.ReadFormAsync();
                string nonce = null;
                lock (s.Sync)
                {
                    // Redeeming a code removes it, so each code works once, and a refresh token is
                    // likewise replaced. The form's redirect_uri, client_id, client secret and
                    // code_verifier are never checked, unlike an OAuth token endpoint, which
                    // verifies the client and the redirect_uri sent with the code.
                    var ok = f["grant_type"] == "authorization_code" ? s.Codes.Remove(f["code"].ToString(), out nonce)
                           : f["grant_type"] == "refresh_token" && s.RefreshTokens.ContainsKey(f["refresh_token"].ToString());
                    if (!ok) return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    if (f["grant_type"] == "refresh_token") s.RefreshTokens.Remove(f["refresh_token"].ToString());
                    var access = NewToken();
                    var refresh = NewToken();
                    // Access tokens are stored with no expiry, so each stays valid for the
                    // server's life even though expires_in says 3600 seconds. Every grant signs in
                    // the seed's one member, whatever the code or refresh token was issued for.
                    s.AccessTokens[access] = s.Member.Sub;
                    s.RefreshTokens[refresh] = s.Member.Sub;
                    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    var claims = new Dictionary<string, object>
                    {
                        ["iss"] = Base(r) + AuthPath, ["aud"] = f["client_id"].ToString(), ["iat"] = now, ["exp"] = now + 3600,
                        ["sub"] = s.Member.Sub, ["name"] = s.Member.Name, ["user_number_id"] = s.Member.DefaultProducerId
                    };
                    if (!string.IsNullOrEmpty(nonce)) claims["nonce"] = nonce;
                    return Results.Json(new
                    {
                        access_token = access, expires_in = 3600, token_type = "Bearer", refresh_token = refresh,
                        id_token = B64(new { alg = "none", typ = "JWT" }) + "." + B64(claims) + ".", scope = "openid profile produceraccessapi offline_access"
                    });
                }
            });

            g.MapGet("/connect/userinfo", (HttpContext c) => MemberOf(c, s) == null ? Results.Unauthorized()
                : Results.Json(new { sub = s.Member.Sub, name = s.Member.Name, user_number_id = s.Member.DefaultProducerId }));
        }

        // ---- The REST API (every route of the core's REST interfaces).
        static void MapApi(RouteGroupBuilder g, ServerState s)
        {
            IResult Locked(Func<IResult> f) { lock (s.Sync) return f(); }
            IResult ForProducer(string producerId, Func<IResult> f) => Locked(() => s.IsProducer(producerId) ? f() : Results.NotFound("Unknown producer"));
            IResult ForAccount(string producerId, long accountId, string summaryType, Func<AccountRecord, SummaryType, IResult> f) => ForProducer(producerId, () =>
            {
                var a = s.Accounts.FirstOrDefault(x => x.ProducerId == producerId && x.AccountId == accountId);
                if (a == null) return Results.NotFound("Unknown account");
                if (!Enum.TryParse<SummaryType>(summaryType, true, out var t)) t = SummaryType.YearToDate;
                return f(a, t);
            });

            g.MapGet("/producers", () => Locked(() => Results.Json(s.Producers)));
            g.MapGet("/producers/{producerId}", (string producerId) => Locked(() => Results.Json(s.Producers.Where(p => p.ProducerId == producerId).ToList())));

            g.MapGet("/crop-years", () => Locked(() => Results.Json(s.CropYears)));
            g.MapGet("/crop-year/current", () => Results.Json(s.CurrentCropYear));

            g.MapGet("/skt/account", (string producerId, int cropYear) => ForProducer(producerId, () =>
                Results.Json(s.Accounts.Where(a => a.ProducerId == producerId && a.CropYear == cropYear).Select(a => s.ComputedAccount(a)).ToList())));
            g.MapGet("/skt/account/{accountId:long}", (string producerId, long accountId, string summaryType) =>
                ForAccount(producerId, accountId, summaryType, (a, t) => Results.Json(s.TicketSummary(a, t))));
            g.MapGet("/skt/account/{accountId:long}/ticket", (string producerId, long accountId, string summaryType) =>
                ForAccount(producerId, accountId, summaryType, (a, t) => Results.Json(s.SelectTickets(a, t).Cast<MemberAccess.Core.Models.Skt.ScaleTicket>().ToList())));
            g.MapGet("/class/account/{accountId:long}", (string producerId, long accountId, string summaryType) =>
                ForAccount(producerId, accountId, summaryType, (a, t) => Results.Json(s.ClassSummary(a, t))));

            // Call-ins and module info.
            g.MapGet("/producers/{producerId}/CallInAccounts", (string producerId) => ForProducer(producerId, () =>
                Results.Json(s.CallInAccounts.Where(c => c.ProducerId == producerId).Cast<CallInAccount>().ToList())));
            g.MapGet("/producers/{producerId}/CallInAccounts/{accountId}", (string producerId, string accountId) => ForProducer(producerId, () =>
            {
                CallInAccount c = s.CallInAccounts.FirstOrDefault(x => x.ProducerId == producerId && x.AccountId == accountId);
                return c == null ? Results.NotFound() : Results.Json(c);
            }));
            g.MapGet("/callinoptions/{ginCode:int}", (int ginCode) => Locked(() =>
            {
                var o = s.GinCallInOptions.FirstOrDefault(x => x.GinCode == ginCode);
                return o == null ? Results.NotFound() : Results.Json(o);
            }));
            g.MapPost("/producers/{producerId}/CallIn", (string producerId, CallIn callIn) => ForProducer(producerId, () =>
            {
                var error = s.AddCallIn(producerId, callIn);
                return error == null ? Results.Ok() : Results.BadRequest(error);
            }));
            g.MapGet("/Producers/{producerId}/ModuleInfo", (string producerId) => ForProducer(producerId, () => Results.Json(s.ModuleInfo(producerId))));

            // Invoicing and documents.
            g.MapGet("/device/v1/invoicing/GetStatements", (string producerId, int cropYear) => ForProducer(producerId, () =>
                Results.Json(s.Statements.Where(x => x.ProducerId == producerId && x.CropYear == cropYear)
                    .OrderByDescending(x => x.StatementDate).Cast<MemberAccess.Core.Models.Invoicing.StatementSummary>().ToList())));
            g.MapGet("/device/v1/invoicing/GetStatement", (string producerId, string statementNo) => ForProducer(producerId, () =>
            {
                var st = s.Statements.FirstOrDefault(x => x.ProducerId == producerId && x.ProducerStatementNo == statementNo);
                return st == null ? Results.NotFound() : Results.Json<MemberAccess.Core.Models.Invoicing.StatementSummary>(st);
            }));
            g.MapGet("/device/v1/invoicing/GetPayments", (string producerId, string startDate, string endDate, string checkType) => ForProducer(producerId, () =>
            {
                DateTime? from = Date(startDate), to = Date(endDate);
                int? type = int.TryParse(checkType, out var ct) ? ct : null;
                return Results.Json(s.Payments.Where(p => p.ProducerId == producerId && (from == null || p.CheckDate >= from)
                        && (to == null || p.CheckDate <= to) && (type == null || p.CheckType == type))
                    .OrderByDescending(p => p.CheckDate).Cast<MemberAccess.Core.Models.Invoicing.PaymentInfo>().ToList());
            }));
            // Without showAll the cancelled requests are left out.
            g.MapGet("/device/v1/signaturerequests/GetSignatureRequests", (HttpRequest r, string producerId, string showAll) => ForProducer(producerId, () =>
            {
                bool all = bool.TryParse(showAll, out var b) && b;
                var list = s.SignatureRequests.Where(x => x.ProducerId == producerId && (all || x.Status != SignatureRequestStatus.Cancelled))
                    .OrderByDescending(x => x.StatusTimestamp).ToList();
                foreach (var x in list) x.WidgetUrl = $"{Base(r)}/sign/{Uri.EscapeDataString(x.Token)}";
                return Results.Json(list.Cast<SignatureRequest>().ToList());
            }));
            g.MapGet("/device/v1/Equity/GetEquity", (string producerId) => ForProducer(producerId, () =>
                Results.Json(s.Equity.GetValueOrDefault(producerId)?.OrderBy(e => e.DisplayOrder).ToList() ?? new())));

            // Device and push registrations.
            g.MapPost("/device/v1/Device/RegisterDevice", (DeviceInfo d) => Locked(() =>
            {
                s.Devices[d.Id] = d;
                s.DeletedDevices.Remove(d.Id);
                return Results.Ok();
            }));
            g.MapDelete("/device/v1/Device/DeleteDevice", (Guid deviceId) => Locked(() =>
            {
                if (!s.Devices.Remove(deviceId)) return Results.NotFound();
                s.DeletedDevices.Add(deviceId);
                s.PushRegistrations.RemoveAll(p => p.DeviceId == deviceId);
                return Results.Ok();
            }));
            g.MapGet("/device/v1/Device/IsDeactivated", (Guid deviceId) => Locked(() => Results.Json(s.DeletedDevices.Contains(deviceId))));
            g.MapPost("/PushNotificationRegistration", (PushRegistration p) => Locked(() =>
            {
                s.PushRegistrations.RemoveAll(x => x.DeviceId == p.DeviceId || (x.PushService == p.PushService && x.RegistrationToken == p.RegistrationToken));
                s.PushRegistrations.Add(p);
                return Results.Ok();
            }));
            g.MapDelete("/PushNotificationRegistration/{pushService}/{registrationToken}", (string pushService, string registrationToken) => Locked(() =>
            {
                if (!Enum.TryParse<PushService>(pushService, true, out var ps)) return Results.BadRequest("Unknown push service");
                var token = Uri.UnescapeDataString(registrationToken);
                return s.PushRegistrations.RemoveAll(x => x.PushService == ps && x.RegistrationToken == token) > 0 ? Results.Ok() : Results.NotFound();
            }));

            // The member's settings.
            g.MapGet("/device/v1/settings/GetAlertsProfile", () => Locked(() => Results.Json(s.AlertsProfile)));
            g.MapPost("/device/v1/settings/UpdateAlertsProfile", (AlertsProfile p) => Locked(() => { s.AlertsProfile = p; return Results.Ok(); }));
            g.MapGet("/device/v1/settings/GetEmailSettings", () => Locked(() => Results.Json(s.EmailSettings)));
            g.MapPost("/device/v1/settings/UpdateEmailSettings", (EmailSettings e) => Locked(() =>
            {
                if (string.IsNullOrWhiteSpace(e?.EmailAddress) || !e.EmailAddress.Contains('@')) return Results.BadRequest("Invalid email address");
                s.EmailSettings = e;
                return Results.Ok();
            }));
            g.MapGet("/device/v1/Settings/GetFuturesAlertProfile", () => Locked(() => Results.Json(s.FuturesAlertProfile)));
            g.MapPost("/device/v1/Settings/UpdateFuturesAlertProfile", (FuturesAlertProfile p) => Locked(() => { s.UpdateFutures(p); return Results.Ok(); }));
            g.MapGet("/device/v1/settings/GetTextNumbers", () => Locked(() => Results.Json(s.TextNumbers)));
            g.MapPost("/device/v1/settings/AddTextNumber", (TextNumber n) => Locked(() =>
            {
                var digits = ServerState.Digits(n?.Number);
                if (digits.Length != 10) return Results.BadRequest("A number has ten digits");
                if (!s.TextNumbers.Any(x => x.Number == digits)) s.TextNumbers.Add(new TextNumber { Number = digits });
                return Results.Ok();
            }));
            // The app sends the bare number as the body (plain text, or a JSON string).
            g.MapPost("/device/v1/settings/DeleteTextNumber", async (HttpRequest r) =>
            {
                var body = (await new StreamReader(r.Body).ReadToEndAsync()).Trim();
                if (body.StartsWith('"')) body = JsonSerializer.Deserialize<string>(body);
                var digits = ServerState.Digits(body);
                return Locked(() => s.TextNumbers.RemoveAll(x => x.Number == digits) > 0 ? Results.Ok() : Results.NotFound());
            });
        }

        static DateTime? Date(string v) => DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        // ---- The signing page each signature request's WidgetUrl points to: shows the document; "Sign" completes it.
        static void MapSigning(WebApplication app, ServerState s)
        {
            IResult Page(string token, bool sign)
            {
                lock (s.Sync)
                {
                    var req = s.SignatureRequests.FirstOrDefault(x => x.Token == token);
                    if (req == null) return Results.NotFound();
                    if (sign && req.Status == SignatureRequestStatus.PendingSignature)
                    {
                        req.Status = SignatureRequestStatus.Complete;
                        req.StatusDescription = ServerState.Describe(req.Status);
                        req.StatusTimestamp = DateTimeOffset.Now;
                    }
                    var e = WebUtility.HtmlEncode(req.TypeDescription);
                    var button = req.Status == SignatureRequestStatus.PendingSignature ? "<form method=\"post\"><button id=\"sign\" type=\"submit\">Sign</button></form>" : "";
                    return Results.Content($"<!DOCTYPE html><html><head><title>{e}</title></head><body><h1>{e}</h1>" +
                        $"<p id=\"status\">{WebUtility.HtmlEncode(req.StatusDescription)}</p>{button}</body></html>", "text/html");
                }
            }
            app.MapGet("/sign/{token}", (string token) => Page(token, false));
            app.MapPost("/sign/{token}", (string token) => Page(token, true));
        }
    }
}
