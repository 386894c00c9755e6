// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: the platform services a Forms app needs, on a phone with no screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete: use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Dialogs.Subscribe();
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        // Running timers, held so they are not collected while they run.
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => false;

        /// <summary>
        /// Fixed at Light in this stub, where Android reports the theme from the device's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The action runs at once on the calling thread in this stub, where Xamarin.Forms on
        /// Android posts it to the main thread's looper and returns before it runs.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new AnimationsOffTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    if (typeof(Button).IsAssignableFrom(targetElementType))
                        return 14;
                    if (typeof(Label).IsAssignableFrom(targetElementType))
                        return 12;
                    if (typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType))
                        return 18;
                    return 14;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, while Android looks the name up among the
        /// platform's colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFolder(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".isolated-storage"));

        /// <summary>
        /// Only writes the address to the console, where Android opens it with a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        /// <summary>
        /// Callbacks run on thread-pool threads in this stub, where Android schedules them through
        /// a handler on the main thread.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                    return;
                }
                lock (timers)
                    timers.Remove(timer);
                timer.Dispose();
            });
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Only writes to the console, where Android finishes the app's activity.
        /// </summary>
        public void QuitApplication() => Console.WriteLine("[quit]");

        // No text is drawn: the size is estimated from the text and its font size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double fontSize;
            switch (view)
            {
                case Label label: text = label.Text ?? label.FormattedText?.ToString(); fontSize = label.FontSize; break;
                case Button button: text = button.Text; fontSize = button.FontSize; break;
                case Entry entry: text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text; fontSize = entry.FontSize; break;
                case Editor editor: text = editor.Text; fontSize = editor.FontSize; break;
                default: return new SizeRequest(new Size(40, 40));
            }
            double lineHeight = fontSize * 1.2;
            double width = (text ?? "").Length * fontSize * 0.55;
            int lines = 1;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                lines = (int)Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            if (view is Button || view is Entry || view is Editor)
                return new SizeRequest(new Size(width + 32, lines * lineHeight + 24));
            return new SizeRequest(new Size(width, lines * lineHeight));
        }
    }

    // A device with animations switched off: every animation jumps to its end.
    class AnimationsOffTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    // A phone held upright, 1080 x 2160 pixels at density 2.625.
    class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 2160);
        public override Size ScaledScreenSize => new Size(411, 823);
        public override double ScalingFactor => 2.625;
    }

    class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class IsolatedStorageFolder : IIsolatedStorageFile
    {
        readonly string root;

        public IsolatedStorageFolder(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
