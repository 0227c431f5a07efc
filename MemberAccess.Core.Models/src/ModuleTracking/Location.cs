/*
 * Latitude, longitude and accuracy, all stored as decimals.
 */
namespace MemberAccess.Core.Models.ModuleTracking
{
    public class Location
    {
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public decimal Accuracy { get; set; } 
    }
}
