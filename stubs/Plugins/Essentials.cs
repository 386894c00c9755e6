// Stand-in for Xamarin.Essentials Launcher and Share (the served build throws off-device): each prints what would open and reports success.
using System;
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
}
