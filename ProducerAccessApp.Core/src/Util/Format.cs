using System.Globalization;
using System.Text.RegularExpressions;

namespace ProducerAccessApp.Core.Util
{
    public static class Format
    {
        /// <summary>
        /// Ten digits (or eleven with a leading 1) as "(555) 123-4567"; anything else is returned as it is.
        /// </summary>
        public static string FormatPhoneNumber(string number)
        {
            var digits = Regex.Replace(number ?? string.Empty, @"[^0-9]", string.Empty);
            if (digits.Length == 11 && digits.StartsWith("1"))
                digits = digits.Substring(1);
            if (digits.Length != 10)
                return number;
            return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
        }

        /// <summary>
        /// Typed digits are read as cents and shown with two decimals: "1", "12", "123" give "0.01",
        /// "0.12", "1.23". Anything but digits is dropped.
        /// </summary>
        public static string FormatInputPrice(string input)
        {
            var digits = Regex.Replace(input ?? string.Empty, @"[^0-9]", string.Empty);
            var cents = digits.Length == 0 ? 0m : decimal.Parse(digits, CultureInfo.InvariantCulture);
            return (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
