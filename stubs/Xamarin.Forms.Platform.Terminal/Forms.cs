// Stand-in for the phone's Forms platform (Xamarin.Forms.Platform.Android on a phone): a terminal
// platform. Init sets the platform services; LoadApplication runs the app on one main loop, reads
// commands from the console and prints the screen each time the app is idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alertSubscriber = new object();

        internal static readonly MainLoop Loop = new MainLoop();

        public static void Init()
        {
            Device.PlatformServices = new TerminalPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, TerminalResources>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(alertSubscriber, "Xamarin.SendAlert");
            MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, "Xamarin.SendAlert", (page, alert) =>
            {
                var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null);
                Console.Out.WriteLine($"[alert] {alert.Title}: {alert.Message} ({string.Join("/", buttons)})");
                var answer = Console.In.ReadLine()?.Trim();
                alert.SetResult(alert.Accept != null && string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase));
            });
        }

        /// <summary>Shows the application and runs it until `quit` or the end of the input.</summary>
        public static void LoadApplication(Application application) => new TerminalScreen(application).Run();
    }

    /// <summary>
    /// The one UI thread: awaits, timers and BeginInvokeOnMainThread come back to it. It counts
    /// running async void handlers and pending timers, so it knows when the app is idle.
    /// </summary>
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Timer> timers = new List<Timer>();
        int operations;

        internal Thread Thread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers)
                    {
                        timers.Remove(timer);
                        timer.Dispose();
                    }
            }, null));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Runs posted work until nothing is queued, running or pending.</summary>
        public void RunUntilIdle(Action afterEach)
        {
            while (true)
            {
                if (!queue.TryTake(out var work))
                {
                    lock (timers)
                        if (timers.Count == 0 && Volatile.Read(ref operations) == 0)
                            return;
                    work = queue.Take();
                }
                work();
                afterEach();
            }
        }
    }

    class TerminalPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != Forms.Loop.Thread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Forms.Loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new TerminalTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        // A terminal has one font size.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.Out.WriteLine($"[browser] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Forms.Loop.StartTimer(interval, callback);

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest();
    }

    /// <summary>Animations are switched off, so each one ends at once.</summary>
    class TerminalTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class TerminalResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
