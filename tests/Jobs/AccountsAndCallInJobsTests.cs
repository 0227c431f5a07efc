/*
 * End-to-end tests that start a Phone for each test, meaning a server on a free port and the app
 * on a device console. Each test signs in and then drives the screens by tapping, picking list
 * items and choosing options. Every console call returns the resulting screen as text, which the
 * tests search with Contains or a regular expression. Some tests change the server's State under
 * its Sync lock, then refresh or navigate to show that the app picks up the change. The using
 * declaration quits the device and removes its data folder when the test ends.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ProducerAccessApp.Tests.Jobs
{
    /// <summary>Producers, accounts, summaries, tickets, modules and call-ins.</summary>
    public class AccountsAndCallInJobsTests
    {
        [Fact]
        public void SwitchProducer_MakesItCurrent_MenuFollows_BackStackCleared()
        {
            using var phone = new Phone();
            var device = phone.Device;
            phone.SignIn();
            // Menu item 4 is the Check Register, so the switch is made from a screen other than
            // Accounts.
            device.Item("menu_items", 4);
            Assert.Contains("[1] Dana Whitfield | 0917", device.Tap("menu_switch_producer"));

            // Picking the second producer lands on Accounts with only that producer's single
            // account. The side menu shows the new producer's name and lists four items.
            var accounts = device.Item("producers_list", 1);
            Assert.Contains("HomeActivity \"Accounts\"", accounts);
            Assert.Contains("layout_empty [list: 1]\n    [0] Dana Whitfield | 902", accounts);
            Assert.Contains("menu_producer_name: Dana Whitfield", accounts);
            Assert.Contains("menu_items [list: 4]", accounts);

            // Back does not return to the producer list or the Check Register, which shows that
            // the back stack was cleared.
            var back = device.Back();
            Assert.DoesNotContain("producers_list", back);
            Assert.DoesNotContain("invoice_list", back);
        }

        [Fact]
        public void Accounts_OfTheCurrentCropYear_ThenOfThePickedOne()
        {
            using var phone = new Phone();
            // The year is read from the server so the spinner text matches whatever crop year it
            // reports.
            int year = phone.Server.State.CurrentCropYear;
            var home = phone.SignIn();
            Assert.Contains($"company_spinner [spinner]: {year}", home);
            Assert.Contains("layout_empty [list: 3]", home);

            // Spinner entry 1 is the previous crop year, which has two accounts instead of three.
            var last = phone.Device.Item("company_spinner", 1);
            Assert.Contains($"company_spinner [spinner]: {year - 1}", last);
            Assert.Contains("layout_empty [list: 2]\n    [0] Whitfield Farms North | 345 | 1 | 01234 | N-1 | 23 | 11520", last);
        }

        [Fact]
        public void AccountSummary_FiltersOnlyForTheCurrentCropYear()
        {
            using var phone = new Phone();
            var device = phone.Device;
            phone.SignIn();
            // Opening the first account shows its year-to-date summary, and the filter menu is
            // offered.
            var summary = device.Item("layout_empty", 0);
            Assert.Contains("summary_type: YearToDate\n  summary_tag_count: 19", summary);
            Assert.Contains("summary_trash_turnout: 16.05\n", summary);
            Assert.Contains("class_bale_count: 8", summary);
            Assert.Contains("[menu_change_filter]", summary);

            device.Option("menu_change_filter");
            // Choice 0 of the filter is Today, which narrows the counts from 19 tags to 8.
            var today = device.Choose(0);
            Assert.Contains("summary_type: Today\n  summary_tag_count: 8", today);
            Assert.Contains("class_bale_count: 3", today);

            // For a past crop year the same account shows other counts and no filter menu.
            device.Back();
            device.Item("company_spinner", 1);
            var past = device.Item("layout_empty", 0);
            Assert.Contains("summary_tag_count: 7", past);
            Assert.DoesNotContain("menu_change_filter", past);
        }

        [Fact]
        public void ScaleTickets_OfTheSummarysPeriod_WithTheSameFilter()
        {
            using var phone = new Phone();
            var device = phone.Device;
            phone.SignIn();
            device.Item("layout_empty", 0);
            device.Option("menu_change_filter");
            // Choice 1 of the filter is Yesterday.
            device.Choose(1);

            // The scale tickets open with the summary's Yesterday filter, and changing it there to
            // choice 2 lists five tickets.
            var tickets = device.Tap("show_scale_tickets");
            Assert.Contains("scale_tickets_summary_type: Yesterday\n  layout_empty [list: 1]\n    [0] 1004 |", tickets);
            device.Option("menu_change_filter");
            Assert.Contains("layout_empty [list: 5]", device.Choose(2));
        }

        [Fact]
        public void ModuleInfo_CountsPerAccountAndBlock()
        {
            using var phone = new Phone();
            phone.SignIn();
            var info = phone.Device.Item("menu_items", 1);
            Assert.Contains("HomeActivity \"Module Info\"", info);
            Assert.Contains("[1] Rolling Plains Gin | Whitfield Farms South | 345 | Pivot 1 | 10 | 6 | 6 | 37", info);
        }

        [Fact]
        public void CallInAccounts_ATapOpensAddCallIn()
        {
            using var phone = new Phone();
            phone.SignIn();
            // Menu item 2 lists the call-in accounts, and tapping row 0 opens the Call In form for
            // that account.
            var list = phone.Device.Item("menu_items", 2);
            Assert.Contains("[3] Whitfield Farms Caprock | Caprock Co-op Gin | 1180 | 12 | Harvest reported complete", list);
            var add = phone.Device.Item("callin_list", 0);
            Assert.Contains("HomeActivity \"Call In\"", add);
            Assert.Contains("call_in_account: Whitfield Farms North", add);

            // A default module type the gin doesn't have: the other defaults still load, the spinner on its first type.
            phone.Device.Back();
            // The write happens under Sync because the server's request threads read the same
            // State.
            lock (phone.Server.State.Sync) phone.Server.State.CallInAccounts[2].DefaultModuleTypeCode = "XX";
            // Pulling the list reloads the accounts, so the form opened next sees the changed
            // default.
            phone.Device.Pull("callin_list");
            var noType = phone.Device.Item("callin_list", 2);
            Assert.Contains("call_in_account_block: Pivot 2", noType);
            Assert.Contains("harvest_type_spinner [spinner]: Round Picker", noType);
            Assert.Contains("seed_variety_spinner [spinner]: NG 4545 B2XF", noType);
        }

        [Fact]
        public void AddCallIn_Defaults_Rules_Locate_AndSave()
        {
            using var phone = new Phone();
            var device = phone.Device;
            phone.SignIn();
            device.Item("menu_items", 2);
            // The second account's form opens with its own module, harvest and seed defaults.
            var form = device.Item("callin_list", 1);
            Assert.Contains("module_type_spinner [spinner]: Conventional Module", form);
            Assert.Contains("harvest_type_spinner [spinner]: Stripper", form);
            Assert.Contains("seed_variety_spinner [spinner]: NG 4545 B2XF", form);
            Assert.Contains("add_module_count_error: Modules to Add is required", device.Option("options_action_save"));

            // Module type 2 counts pieces, so the label changes, and 600 pieces are shown as 300
            // whole modules.
            Assert.Contains("modulesToAddLabel: Module Pieces to Add", device.Item("module_type_spinner", 2));
            Assert.Contains("whole_modules_count: 300", device.Type("add_module_count", "600"));
            // The 600 pieces are checked against the 250 limit, not the 300 whole modules.
            Assert.Contains("must be nore more than 250", device.Option("options_action_save"));

            // Going back to module type 0 switches the harvest list to its round types.
            var round = device.Item("module_type_spinner", 0);
            Assert.Contains("modulesToAddLabel: Modules to Add", round);
            Assert.Contains("[0] Round Picker\n    [1] Round Stripper", round);
            device.Item("harvest_type_spinner", 0);
            // With GPS unavailable, locating fails and a snackbar reports it.
            device.NoGps();
            Assert.Contains("snackbar: Unable to retrieve location", device.Tap("locate_button"));
            // Back from another screen the view is made again, its bindings set while the message is held.
            var log = new StringWriter();
            // The listener captures trace output while the screen is left and rebuilt. It is
            // removed before the assert so later output does not reach this writer.
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            device.Item("menu_items", 0);
            Assert.Contains("locationStatusIcon [image ic_location_error", device.Back());
            Trace.Listeners.Remove(listener);
            Assert.DoesNotContain("Problem seen during binding execution", log.ToString());
            // Once a fix is available, locating succeeds and the icon switches to the located
            // state.
            device.Gps(33.58, -101.85, 12);
            Assert.Contains("ic_location_located", device.Tap("locate_button"));

            device.Type("add_module_count", "3");
            var saved = device.Option("options_action_save");
            Assert.Contains("snackbar: Call In Added", saved);
            Assert.Contains("Pivot 1 | 13 | Eligible", saved);
            // Exactly one call-in reached the server, carrying the form's RM and RP defaults, the
            // 3 modules and the fix's latitude as a decimal.
            lock (phone.Server.State.Sync)
            {
                var callIn = phone.Server.State.PostedCallIns.Single().CallIn;
                Assert.Equal(("RM", "RP", 3, 33.58m), (callIn.ModuleTypeCode, callIn.HarvestTypeCode, callIn.ModuleCount, callIn.Location.Latitude));
            }
            // The Modules screen now shows 13 for Pivot 1, where
            // ModuleInfo_CountsPerAccountAndBlock reads 10 on fresh data.
            Assert.Contains("Pivot 1 | 13 | 6 | 6", device.Item("menu_items", 1));
        }

        [Fact]
        public void OfflineCallIn_IsQueued_AndTheAlarmUploadsItOnline()
        {
            using var phone = new Phone();
            var device = phone.Device;
            phone.SignIn();
            device.Item("menu_items", 2);
            device.Item("callin_list", 0);
            device.Type("add_module_count", "2");
            device.Offline();

            // Saving while offline stores the call-in and sets one alarm, and nothing is posted.
            var queued = device.Option("options_action_save");
            Assert.Contains("snackbar: Offline: Call in saved for upload when service is available", queued);
            Assert.Contains("alarms set: 1", queued);
            lock (phone.Server.State.Sync) Assert.Empty(phone.Server.State.PostedCallIns);

            device.Online();
            // Alarms runs the pending alarm once back online, which uploads the saved call-in and
            // shows a notification. After that, no alarm is left set.
            Assert.Contains("notification: Producer Access | Uploading saved call ins", device.Alarms());
            lock (phone.Server.State.Sync) Assert.Equal(2, phone.Server.State.PostedCallIns.Single().CallIn.ModuleCount);
            Assert.DoesNotContain("alarms set", device.Screen());
        }
    }
}
