// Stand-in for Xamarin.Essentials Launcher and Share (the served build throws off-device): each prints what would open and reports success.
// Geolocation stands in for the device's location sensor: its fix is DEVICE_LOCATION ("latitude,longitude"), or none.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[Abrir] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.ToString());
        }

        /// <summary>
        /// This stub always reports true, whereas Xamarin.Essentials returns false when no app on
        /// the device can open the URI.
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            Console.WriteLine("[Abrir] " + uri);
            return Task.FromResult(true);
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine("[Compartir] " + request.Title + ": " + request.File?.FullPath);
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            var fix = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            if (string.IsNullOrEmpty(fix))
                return Task.FromResult<Location>(null);
            var parts = fix.Split(',');
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
