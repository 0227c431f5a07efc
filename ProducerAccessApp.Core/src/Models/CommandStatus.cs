/*
 * Outcome states of a command; Running is the zero value, so a new field starts there.
 */
namespace ProducerAccessApp.Core.Models
{
    public enum CommandStatus
    {
        Running,
        Success,
        Fail
    }
}
