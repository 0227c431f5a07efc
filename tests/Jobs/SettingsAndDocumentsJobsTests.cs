/*
 * End-to-end tests for statements, the check register, signatures, the settings screens, logout
 * and push messages, all driven through Phone's device console and its screen text. Tests that
 * depend on server data read or change State under its Sync lock. This shows what the app sent, or
 * lets a test add data the app has not loaded yet. The last test does not use a Phone: it attaches
 * PriceInputTextWatcher to an EditText and checks the text after each edit.
 */
using System;
using System.Linq;
using MemberAccess.Core.Models.Documents;
using MemberAccess.Core.Models.PushNotification;
using ProducerAccessApp.Droid.TextWatchers;
using Xunit;

namespace ProducerAccessApp.Tests.Jobs
{
    /// <summary>Statements, checks, signatures, settings, logout, push, price input, pull to refresh.</summary>
    public class SettingsAndDocumentsJobsTests
    {
        [Fact]
        public void Statements_OfThePickedCropYear()
        {
            using var phone = new Phone();
            phone.SignIn();
            // Menu item 3 opens the statements, which at first show only the current crop year's
            // statement.
            var thisYear = phone.Device.Item("menu_items", 3);
            Assert.Contains("HomeActivity \"Statements\"", thisYear);
            Assert.Contains("Statement #12-345-1-0002", thisYear);
            Assert.DoesNotContain("9001", thisYear);

            // Picking spinner entry 1 replaces the list with the other year's statement.
            var lastYear = phone.Device.Item("statement_number_spinner", 1);
            Assert.Contains("Statement #12-345-1-9001", lastYear);
            Assert.DoesNotContain("0002", lastYear);
        }

        [Fact]
        public void CheckRegister_NewestPaidFirst()
        {
            using var phone = new Phone();
            phone.SignIn();
            // The server sends them by check date (50187 first); the register orders by paid date.
            Assert.Matches(@"\[0\] 50211 [^\n]*\n *\[1\] 50187 [^\n]*\n *\[2\] 49820 ", phone.Device.Item("menu_items", 4));
        }

        [Fact]
        public void CheckRegister_PulledDown_ShowsAPaymentTheServerGotSince()
        {
            using var phone = new Phone();
            phone.SignIn();
            // The register starts with five payments.
            Assert.Contains("invoice_list [list: 5]", phone.Device.Item("menu_items", 4));
            lock (phone.Server.State.Sync)
                phone.Server.State.Payments.Add(new Stubs.Server.PaymentRecord { ProducerId = "40125", CheckNo = 50299, CheckStatusDescription = "Paid", PaidDate = DateTime.Today, CheckDate = DateTime.Today });
            // The new payment stays hidden until the list is refreshed.
            Assert.DoesNotContain("50299", phone.Device.Screen());

            // Execute sends the raw pull command. The refreshed list has six payments, with
            // today's first, and the refreshing mark is cleared.
            var pulled = phone.Device.Execute("pull invoice_list");
            Assert.Matches(@"invoice_list \[list: 6\]\n *\[0\] 50299 ", pulled);
            Assert.DoesNotContain("[refreshing]", pulled);
        }

        [Fact]
        public void Signatures_TapOpensTheSigningPage_BackReloadsTheList()
        {
            using var phone = new Phone();
            phone.SignIn();
            // Menu item 5 lists the signature requests with their status.
            Assert.Contains("Gin Services Agreement | Pending Signature", phone.Device.Item("menu_items", 5));

            // The third request opens a web page at the server root, which is ApiBase without
            // "/api", followed by /sign/ and its token.
            Assert.Contains("[web]: " + phone.Server.ApiBase.Replace("/api", "") + "/sign/sr-1001", phone.Device.Item("signature_requests_list", 2));
            lock (phone.Server.State.Sync) // signed, as the page's Sign button does
            {
                var request = phone.Server.State.SignatureRequests.Single(r => r.Token == "sr-1001");
                (request.Status, request.StatusDescription) = (SignatureRequestStatus.Complete, "Complete");
            }
            // Back reloads the list, so the status changed on the server shows as Complete.
            Assert.Contains("Gin Services Agreement | Complete", phone.Device.Back());
        }

        [Fact]
        public void Settings_ListsItsItems_EmptyOffline()
        {
            using var phone = new Phone();
            phone.SignIn();
            // The five settings entries, in order.
            Assert.Matches(@"\[0\] Email\n *\[1\] Mobile Numbers\n *\[2\] Alerts\n *\[3\] Futures\n *\[4\] Logout", phone.Device.Tap("menu_settings"));

            phone.Device.Offline();
            var email = phone.Device.Item("settings_list", 0); // a binding that throws is logged, not a crash
            Assert.Contains("HomeActivity \"Email\"", email);
            Assert.Contains("snackbar: Unable to modify alerts while offline", email);
            Assert.DoesNotContain("crash:", email);
            // After leaving Email, the app returns to Settings. Reopened offline, Settings lists
            // no entries.
            Assert.Contains("HomeActivity \"Settings\"", phone.Device.Back());
            phone.Device.Back();
            var offline = phone.Device.Tap("menu_settings");
            Assert.Contains("HomeActivity \"Settings\"", offline);
            Assert.DoesNotContain("Email", offline);
        }

        [Fact]
        public void EmailSettings_ChecksTheAddress_AndSavesIt()
        {
            using var phone = new Phone();
            phone.SignIn();
            phone.Device.Tap("menu_settings");
            // The email screen is filled with the address the server holds.
            Assert.Contains("email_address [edit]: dana.whitfield@example.com", phone.Device.Item("settings_list", 0));

            // On this screen the option with id menu_add_number saves. "dana@" fails the address
            // check.
            phone.Device.Type("email_address", "dana@");
            Assert.Contains("email_address_error: Invalid Email Address", phone.Device.Option("menu_add_number"));
            phone.Device.Type("email_address", "dana@whitfield.test");
            Assert.Contains("Email Address Updated", phone.Device.Option("menu_add_number"));
            // A valid address is sent to the server as typed.
            lock (phone.Server.State.Sync) Assert.Equal("dana@whitfield.test", phone.Server.State.EmailSettings.EmailAddress);
        }

        [Fact]
        public void MobileNumbers_DeleteAsksFirst_AddChecksAndSendsTenDigits()
        {
            using var phone = new Phone();
            phone.SignIn();
            phone.Device.Tap("menu_settings");
            Assert.Contains("[0] (806) 555-0142", phone.Device.Item("settings_list", 1));

            // Tapping a number asks for confirmation. No keeps the number, and Yes deletes it both
            // on screen and on the server.
            Assert.Contains("Delete (806) 555-0142?", phone.Device.Item("text_mumbers_settings_list", 0));
            Assert.Contains("(806) 555-0142", phone.Device.No());
            phone.Device.Item("text_mumbers_settings_list", 0);
            Assert.DoesNotContain("555-0142", phone.Device.Yes());
            lock (phone.Server.State.Sync) Assert.Empty(phone.Server.State.TextNumbers);

            phone.Device.Tap("add_number_button");
            phone.Device.Type("mobile_number", "555-1234");
            // A seven-digit number is rejected before anything is sent.
            Assert.Contains("Please enter a valid US phone number", phone.Device.Option("menu_add_number"));
            phone.Device.Type("mobile_number", "(806) 555-0199");
            // The list shows the number formatted, while the server stores only its ten digits.
            Assert.Contains("[0] (806) 555-0199", phone.Device.Option("menu_add_number"));
            lock (phone.Server.State.Sync) Assert.Equal("8065550199", phone.Server.State.TextNumbers.Single().Number);
        }

        [Fact]
        public void AlertsSettings_ShowTheStoredSwitches_AndSaveTheChange()
        {
            using var phone = new Phone();
            phone.SignIn();
            phone.Device.Tap("menu_settings");
            var alerts = phone.Device.Item("settings_list", 2);
            // The switches open as the server stored them, with class on and skt off.
            Assert.Contains("alerts_class_text [x]", alerts);
            Assert.Contains("alerts_skt_text [ ]", alerts);

            // Turning skt on and saving sends the whole profile, including the marketing push
            // flag, which is then true on the server.
            phone.Device.Tap("alerts_skt_text");
            Assert.Contains("Alerts Profile Updated", phone.Device.Option("menu_add_number"));
            lock (phone.Server.State.Sync)
            {
                Assert.True(phone.Server.State.AlertsProfile.ReceiveSktTextAlerts);
                Assert.True(phone.Server.State.AlertsProfile.ReceiveMarketingPushNotification);
            }
        }

        [Fact]
        public void FuturesAlerts_AllMonthsSelectsEveryMonth_UpdateSaves()
        {
            using var phone = new Phone();
            phone.SignIn();
            phone.Device.Tap("menu_settings");
            // T turns a time at UTC-6 on 1 January 2000 into the machine's local short time, so
            // the expected text holds in any time zone.
            string T(int h, int m) => new DateTimeOffset(2000, 1, 1, h, m, 0, TimeSpan.FromHours(-6)).ToLocalTime().ToString("t");
            Assert.Contains($"Cotton #2 | [ ] All Months | [x] {T(8, 30)} | [ ] {T(10, 0)} | [ ] {T(12, 0)} | [x] {T(13, 20)} | [x] Mar | [x] May | [ ] Jul",
                phone.Device.Item("settings_list", 3));

            // All Months checks every month box.
            Assert.Contains("Cotton #2 | [x] All Months | [x] ", phone.Device.Tap("futures_all_months"));
            Assert.Contains("Futures alerts updated", phone.Device.Option("options_action_save"));
            lock (phone.Server.State.Sync)
            {
                var cotton = phone.Server.State.FuturesAlertProfile.Commodities[0];
                // The save sends the five months 3, 5, 7, 10 and 12, and only the two checked
                // times.
                Assert.Equal(new[] { 3, 5, 7, 10, 12 }, cotton.ReceiveMonths);
                Assert.Equal(2, cotton.ScheduledTimes.Count);
            }
        }

        [Fact]
        public void Logout_AsksFirst_RemovesRegistrations_ClosesTheApp()
        {
            using var phone = new Phone();
            phone.SignIn();
            // Token registers a push token, which adds one device and one push registration on the
            // server.
            phone.Device.Token("tok-19");
            var state = phone.Server.State;
            lock (state.Sync) Assert.True(state.Devices.Count == 1 && state.PushRegistrations.Count == 1);
            phone.Device.Tap("menu_settings");

            // Logout asks first, and No stays on Settings.
            Assert.Contains("Are you sure you want to logout?", phone.Device.Item("settings_list", 4));
            Assert.Contains("HomeActivity \"Settings\"", phone.Device.No());
            phone.Device.Item("settings_list", 4);
            // Yes removes the device and the push registration and closes the app, so the next
            // launch starts at the login screen.
            Assert.Contains("the app is closed", phone.Device.Yes());
            lock (state.Sync) Assert.True(state.Devices.Count == 0 && state.PushRegistrations.Count == 0);
            Assert.Contains("LoginActivity", phone.Device.Launch());
        }

        [Fact]
        public void Push_TokenRegistered_MessageShown_OpeningItOpensAccounts()
        {
            using var phone = new Phone();
            phone.SignIn();
            phone.Device.Token("tok-20");
            lock (phone.Server.State.Sync)
            {
                var registration = phone.Server.State.PushRegistrations.Single();
                // The token is registered with the Google push service.
                Assert.Equal(("tok-20", PushService.Google), (registration.RegistrationToken, registration.PushService));
            }

            phone.Device.Item("menu_items", 4);
            // The message text is split on "|" into the notification's title and body, and
            // "type=skt" is part of the same text.
            Assert.Contains("notification: Gin update | Module ginned", phone.Device.Push("Gin update|Module ginned|type=skt"));
            // Opening the notification goes to Accounts from the Check Register.
            Assert.Contains("HomeActivity \"Accounts\"", phone.Device.OpenNotification());
        }

        [Fact]
        public void PriceInput_RewritesTypingIntoThePriceFormat()
        {
            var field = new Android.Widget.EditText(null);
            field.AddTextChangedListener(new PriceInputTextWatcher());
            // Each typed digit is added to the right as cents: 1 becomes 0.01, 12 becomes 0.12 and
            // 125 becomes 1.25.
            var typed = new[] { "1", "2", "5" }.Select(c => { field.EditableText.Replace(field.Length(), field.Length(), c); return field.Text; });
            Assert.Equal(new[] { "0.01", "0.12", "1.25" }, typed.ToArray());

            // Deleting the last character leaves the digits 12, which are shown as 0.12.
            field.EditableText.Replace(field.Length() - 1, field.Length(), "");
            Assert.Equal("0.12", field.Text);
            // Only the digits 340 of "$3,4a0" are kept, and they read as 3.40.
            field.Text = "$3,4a0";
            Assert.Equal("3.40", field.Text);
        }
    }
}
