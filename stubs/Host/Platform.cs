// Stand-in for the phone's platform (not rebuilt): the main thread's queue, timers, named sizes,
// stored properties, the download folder and notices, as Xamarin.Forms asks them of a platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GPSSMobileNewGen.Services;

namespace Host
{
    /// <summary>
    /// The main thread's work: what BeginInvokeOnMainThread and awaits on the main thread queue,
    /// and a count of the async handlers still running.
    /// </summary>
    class MainThread : SynchronizationContext
    {
        public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        public readonly Thread Thread = Thread.CurrentThread;
        public int Running;

        public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref Running);
        public override void OperationCompleted() => Interlocked.Decrement(ref Running);
    }

    /// <summary>
    /// Counts the HTTP requests in flight, from HttpClient's diagnostic events.
    /// </summary>
    class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static int InFlight;
        static bool counting;

        public static void Count()
        {
            if (!counting)
                DiagnosticListener.AllListeners.Subscribe(new Requests());
            counting = true;
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref InFlight);
            else if (e.Key == "System.Net.Http.Response")
                Interlocked.Decrement(ref InFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainThread main;

        public PlatformServices(MainThread main) => this.main = main;

        public bool IsInvokeRequired => Thread.CurrentThread != main.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.Queue.Add(action);

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// string.GetHashCode is randomized per process on .NET Core, so this hash changes from one
        /// run to the next, where a phone's platform gives the same hash for the same input every
        /// time.
        /// </summary>
        public string GetHash(string input) => input.GetHashCode().ToString("x");
        /// <summary>
        /// No MD5 is computed: the value is the same one GetHash gives.
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Header => 96, _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every view measures 100 by 20, whatever its content and constraints; a real platform
        /// measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>
        /// Streams by URI and isolated storage throw NotSupportedException here instead of being
        /// served.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine($"Opening {uri}");
        public void QuitApplication() { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    class DeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties, kept in a file of the phone's folder.
    /// </summary>
    class PropertiesFile : IDeserializer
    {
        public static string Path => System.IO.Path.Combine(Phone.Folder, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult(File.Exists(Path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path))
                : (IDictionary<string, object>)new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(Path, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    class DownloadFolder : IDownloadFolder
    {
        public string GetDownloadFolder() => Directory.CreateDirectory(Path.Combine(Phone.Folder, "Download")).FullName;
    }

    class Message : IMessage
    {
        public void LongAlert(string message) => Console.WriteLine($"[notice] {message}");
        public void ShortAlert(string message) => Console.WriteLine($"[notice] {message}");
    }
}
