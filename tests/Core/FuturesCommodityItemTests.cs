/*
 * Checks how FuturesCommodityItem converts to and from a FuturesCommodityProfile, above all how
 * ReceiveAllMonths is derived and written back. A profile holds both the offered schedule times
 * and months and the ones chosen, and the item must carry both back unchanged.
 */
using System;
using System.Linq;
using MemberAccess.Core.Models.Settings.Alerts;
using ProducerAccessApp.Core.ViewModels.Settings;
using Xunit;

namespace ProducerAccessApp.Tests.Core
{
    public class FuturesCommodityItemTests
    {
        private static readonly DateTimeOffset Morning = new DateTimeOffset(2026, 1, 1, 8, 30, 0, TimeSpan.FromHours(-6));
        private static readonly DateTimeOffset Noon = Morning.AddHours(4);

        [Fact]
        public void RoundTripKeepsTheOfferedAndChosenTimesAndMonths()
        {
            var profile = new FuturesCommodityProfile { TickerSymbol = "CT", Description = "Cotton" };
            profile.AllowedScheduleTimes.AddRange(new[] { Morning, Noon });
            profile.ScheduledTimes.Add(Noon);
            profile.AllowedMonths.AddRange(new[] { 3, 5, 7 });
            profile.ReceiveMonths.Add(5);

            var item = FuturesCommodityItem.FromProfile(profile);
            // Only month 5 of 3, 5 and 7 is chosen, so the item does not receive all months.
            Assert.False(item.ReceiveAllMonths);
            var back = item.ToFuturesCommodityProfile();

            Assert.Equal("CT", back.TickerSymbol);
            Assert.Equal(new[] { Morning, Noon }, back.AllowedScheduleTimes);
            Assert.Equal(new[] { Noon }, back.ScheduledTimes);
            Assert.Equal(new[] { 3, 5, 7 }, back.AllowedMonths);
            Assert.Equal(new[] { 5 }, back.ReceiveMonths);
        }

        [Fact]
        public void AllMonths_WhenNoneChosenAndNoTimes_OrWhenEveryMonthChosen()
        {
            var none = new FuturesCommodityProfile();
            none.AllowedMonths.AddRange(new[] { 3, 5 });
            var item = FuturesCommodityItem.FromProfile(none);
            // No chosen months and no scheduled times counts as all months, with every month item
            // selected.
            Assert.True(item.ReceiveAllMonths);
            Assert.All(item.FuturesMonths, m => Assert.True(m.Selected));

            none.ScheduledTimes.Add(Morning);
            // Once a time is scheduled, an empty month choice no longer means all months.
            Assert.False(FuturesCommodityItem.FromProfile(none).ReceiveAllMonths);

            none.ReceiveMonths.AddRange(new[] { 3, 5 });
            // Choosing every offered month also counts as all months.
            Assert.True(FuturesCommodityItem.FromProfile(none).ReceiveAllMonths);

            // The collection initializers call Add on the profile's existing lists.
            var some = FuturesCommodityItem.FromProfile(new FuturesCommodityProfile { AllowedMonths = { 3, 5 }, ReceiveMonths = { 3 }, ScheduledTimes = { Morning } });
            some.ReceiveAllMonths = true;
            // Turning ReceiveAllMonths on writes every offered month back, not just the one
            // chosen.
            Assert.Equal(new[] { 3, 5 }, some.ToFuturesCommodityProfile().ReceiveMonths);
        }
    }
}
