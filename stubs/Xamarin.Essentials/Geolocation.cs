// Stands in for Xamarin.Essentials' Geolocation (the position recorded for a photo just taken): the device's
// position, given by the device stand-in; null while it has none.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The device's position; the device stand-in sets it.
        /// </summary>
        public static Location Current { get; set; }

        public static Task<Location> GetLocationAsync()
        {
            return Task.FromResult(Current);
        }
    }
}
