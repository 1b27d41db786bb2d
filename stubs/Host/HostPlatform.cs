// The phone's stand-in: sets Xamarin.Forms up without a native platform, as a phone's Forms
// back end would, so that the app's shared code runs in a console program and in the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PravCalendar.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PravCalendar.Host
{
    public static class HostPlatform
    {
        /// <summary>
        /// Where the host writes what the phone would show or do outside the page.
        /// </summary>
        public static TextWriter Output = Console.Out;

        /// <summary>
        /// Chooses a button of an alert or action sheet: title, message and buttons in, the
        /// chosen button's text out (null for none).
        /// </summary>
        public static Func<string, string, string[], string> Answer = (title, message, buttons) => null;

        /// <summary>
        /// The main thread's message loop; async continuations of the app come back to it.
        /// </summary>
        public static readonly MainLoop Loop = new MainLoop();

        private static bool _isInitialized;

        public static void Init()
        {
            SynchronizationContext.SetSynchronizationContext(Loop);
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IWidgetUpdater, WidgetUpdater>();

            MessagingCenter.Subscribe<Page, AlertArguments>(Loop, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
                args.SetResult(Answer(args.Title, args.Message, buttons) == args.Accept && args.Accept != null);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Loop, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray();
                args.SetResult(Answer(args.Title, null, buttons));
            });
        }

        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => action();

            public Ticker CreateTicker() => new HostTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public Color GetNamedColor(string name) => Color.Default;

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Large: return 22;
                    default: return 18;
                }
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(100, 20));

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                {
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

            public void OpenUriAction(Uri uri) => Output.WriteLine("Open: " + uri);

            public void QuitApplication()
            {
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Loop.Post(__ =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }, null), null, interval, interval);
            }
        }

        /// <summary>
        /// The app's own storage: a folder under the local application data folder.
        /// </summary>
        private class Store : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Store", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        private class HostTicker : Ticker
        {
            protected override void DisableTimer()
            {
            }

            protected override void EnableTimer()
            {
                this.SendSignals(int.MaxValue);
            }
        }

        private class HostDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// The home-screen widget is the phone's part; the host only tells that it was asked.
        /// </summary>
        private class WidgetUpdater : IWidgetUpdater
        {
            public void UpdateWidget() => Output.WriteLine("Widget: asked to update");
        }
    }

    /// <summary>
    /// A single-threaded message loop, as a phone's main thread has: callbacks posted to it run
    /// when it is pumped, and it counts the app's async void operations still running.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private int _operations;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>
        /// Runs an action of the user's on the main thread, then whatever it set going, until
        /// nothing is left to run or the time is up.
        /// </summary>
        public void Run(Action action, int timeoutMs = 15000)
        {
            SetSynchronizationContext(this);
            action();
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < deadline)
            {
                if (_queue.TryTake(out var item, 20))
                {
                    item.Item1(item.Item2);
                }
                else if (_operations <= 0)
                {
                    return;
                }
            }
        }
    }
}
