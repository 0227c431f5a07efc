/*
 * Holds alert preferences: flags for text and push alerts, a text number, and futures alerts set
 * up per commodity. FuturesAlertProfile and FuturesCommodityProfile expose their lists through
 * getters that store a new empty list on the first read when none is set. Reads therefore never
 * return null, and items added through a getter are kept.
 */
using System.Collections.Generic;

namespace MemberAccess.Core.Models.Settings.Alerts
{
    public class AlertsProfile
    {
        public bool ReceiveClassTextAlerts { get; set; }
        public bool ReceiveSktTextAlerts { get; set; }
        public bool ReceiveAwpTextAlerts { get; set; }
        public bool ReceiveMarketingTextAlerts { get; set; }
        public bool ReceiveMarketingPushNotification { get; set; }
    }

    public class TextNumber
    {
        public string Number { get; set; }
    }

    public class FuturesAlertProfile
    {
        private List<FuturesCommodityProfile> _commodities;

        public bool CombineCommoditiesIntoOneMessage { get; set; }
        /// <summary>
        /// Assigning null is allowed; the next read replaces it with a new empty list.
        /// </summary>
        public List<FuturesCommodityProfile> Commodities { get => _commodities = _commodities ?? new List<FuturesCommodityProfile>(); set => _commodities = value; }
    }

    public class FuturesCommodityProfile
    {
        private List<System.DateTimeOffset> _allowedScheduleTimes;
        private List<System.DateTimeOffset> _scheduledTimes;
        private List<int> _allowedMonths;
        private List<int> _receiveMonths;

        public string TickerSymbol { get; set; }
        public string Description { get; set; }
        public List<System.DateTimeOffset> AllowedScheduleTimes { get => _allowedScheduleTimes = _allowedScheduleTimes ?? new List<System.DateTimeOffset>(); set => _allowedScheduleTimes = value; }
        public List<System.DateTimeOffset> ScheduledTimes { get => _scheduledTimes = _scheduledTimes ?? new List<System.DateTimeOffset>(); set => _scheduledTimes = value; }
        /// <summary>
        /// Months are plain ints. Nothing here checks their range or that ReceiveMonths lies within
        /// AllowedMonths.
        /// </summary>
        public List<int> AllowedMonths { get => _allowedMonths = _allowedMonths ?? new List<int>(); set => _allowedMonths = value; }
        public List<int> ReceiveMonths { get => _receiveMonths = _receiveMonths ?? new List<int>(); set => _receiveMonths = value; }
    }
}
