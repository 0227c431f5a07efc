using System.Text.RegularExpressions;

namespace ProducerAccessApp.Core.Validation
{
    public static class EmailValidation
    {
        /// <summary>
        /// One @, a local part, and a domain with at least one dot; no spaces.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
