/*
 * Tests of the first steps in the app: sign-in refused offline and accepted online, the side
 * menu's contents, and the offline message on an open screen.
 */
using Xunit;

namespace ProducerAccessApp.Tests.Jobs
{
    /// <summary>Sign in, the menu, the offline snackbar.</summary>
    public class StartJobsTests
    {
        [Fact]
        public void SignIn_OfflineRefused_OnlineLandsHome_AndStaysSignedIn()
        {
            using var phone = new Phone();
            var device = phone.Device;

            var login = device.Launch();
            Assert.Contains("LoginActivity", login);
            device.Offline();
            // Offline, the login tap is refused and the app stays on the login screen.
            Assert.Contains("Offline - cannot login", device.Tap("login_button"));
            Assert.Contains("LoginActivity", device.Screen());

            device.Online();
            var home = device.Tap("login_button");
            Assert.Contains("HomeActivity \"Accounts\"", home);
            Assert.Contains("Whitfield Farms North", home);

            // After quitting, a relaunch opens the home screen, so the sign-in is kept.
            device.Quit();
            Assert.Contains("HomeActivity", device.Launch());
        }

        [Fact]
        public void Menu_ShowsMemberProducerAndItems_AndOpensTheTappedScreen()
        {
            using var phone = new Phone();
            var home = phone.SignIn();

            Assert.Contains("menu_user_name: Dana Whitfield", home);
            Assert.Contains("menu_producer_name: Whitfield Farms", home);
            Assert.Contains("4821", home);
            // The six menu items must appear in this order.
            Assert.Matches(@"\[0\][^\n]*Accounts\n[^\n]*\[1\][^\n]*Modules\n[^\n]*\[2\][^\n]*Add Modules\n[^\n]*\[3\][^\n]*Statements\n[^\n]*\[4\][^\n]*Check Register\n[^\n]*\[5\][^\n]*Signatures", home);

            Assert.Contains("HomeActivity \"Check Register\"", phone.Device.Item("menu_items", 4));
        }

        [Fact]
        public void OnlineScreenGoingOffline_ShowsItsOfflineMessage()
        {
            using var phone = new Phone();
            phone.SignIn();
            Assert.Contains("You are currently offline", phone.Device.Offline());
        }
    }
}
