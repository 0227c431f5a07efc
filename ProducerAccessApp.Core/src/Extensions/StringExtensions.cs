/*
 * Extension form of a null-or-empty check, callable even on a null string reference.
 */
namespace ProducerAccessApp.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            if (value == null)
                return true;
            if (value.Length == 0)
                return true;
            return false;
        }
    }
}
