/*
 * Carries a login outcome; ErrorMessage starts empty, not null.
 */
namespace ProducerAccessApp.Core.Security.Models
{
    public class LoginResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; } = "";
    }
}
