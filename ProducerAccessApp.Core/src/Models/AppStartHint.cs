/*
 * Carries a single flag, IOs, as a hint at app start.
 */
namespace ProducerAccessApp.Core.Models
{
    public class AppStartHint
    {
        public bool IOs { get; set; }
    }
}
