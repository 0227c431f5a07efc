/*
 * Location lookup state; NotRequested is the zero value, so a fresh field starts there.
 */
namespace ProducerAccessApp.Core.Models.ModuleTracking
{
    public enum LocationStatus
    {
        NotRequested,
        Located,
        LocationError
    }
}
