// Part of the phone stand-in: the phone's main (UI) thread. One thread with a SynchronizationContext
// runs posted work (Device.BeginInvokeOnMainThread, await continuations, commands) and
// Device.StartTimer timers; the command loop asks it whether it is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace ZalmeRoPhone
{
    internal static class MainThread
    {
        sealed class Timer
        {
            public TimeSpan Interval;
            public Func<bool> Callback;
            public long DueMs;
        }

        static readonly object _lock = new object();
        static readonly Queue<Action> _queue = new Queue<Action>();
        static readonly List<Timer> _timers = new List<Timer>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static Thread _thread;
        static bool _busy;
        static long _lastActivityMs;

        /// <summary>Called after each piece of work, on the main thread (the pages' appearing/disappearing check).</summary>
        public static Action AfterWork;

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        public static long NowMs => _clock.ElapsedMilliseconds;

        public static void Start()
        {
            Network.Watch();
            _thread = new Thread(Loop) { Name = "main", IsBackground = true };
            _thread.Start();
        }

        public static void Post(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                Monitor.PulseAll(_lock);
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.Zero)
            {
                interval = TimeSpan.Zero;
            }
            lock (_lock)
            {
                _timers.Add(new Timer { Interval = interval, Callback = callback, DueMs = NowMs + (long)interval.TotalMilliseconds });
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Runs the function on the main thread and waits for its result (exceptions come back to the caller).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        /// <summary>Like Invoke, but gives up waiting after the timeout (the work still runs later).</summary>
        public static bool TryInvoke<T>(Func<T> func, int timeoutMs, out T result)
        {
            if (IsMainThread)
            {
                result = func();
                return true;
            }
            T value = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { value = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.Wait(timeoutMs))
            {
                result = default(T);
                return false;
            }
            if (error != null)
            {
                throw error;
            }
            result = value;
            return true;
        }

        public static void Invoke(Action action)
        {
            Invoke<bool>(() => { action(); return true; });
        }

        /// <summary>
        /// Waits until the main thread is idle: nothing queued or running, no timer due within
        /// 300 ms, and it stayed so for 150 ms. Gives up after the cap.
        /// </summary>
        public static void WaitIdle(int capMs = 10000)
        {
            long start = NowMs;
            while (NowMs - start < capMs)
            {
                bool idle;
                lock (_lock)
                {
                    long now = NowMs;
                    idle = !_busy && _queue.Count == 0 && now - _lastActivityMs >= 150
                        && Network.InFlight == 0 && now - Network.LastActivityMs >= 150
                        && BackgroundIdleSince(now) >= 150;
                    foreach (var t in _timers)
                    {
                        if (t.DueMs - now < 300)
                        {
                            idle = false;
                        }
                    }
                }
                if (idle)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        static long _backgroundBusyAtMs;

        /// <summary>
        /// How long no thread-pool thread has been running work (background work the pages
        /// started: Task.Run loads, debounce waits); checked while waiting for idle.
        /// </summary>
        static long BackgroundIdleSince(long now)
        {
            ThreadPool.GetMaxThreads(out int maxWorkers, out _);
            ThreadPool.GetAvailableThreads(out int availableWorkers, out _);
            if (maxWorkers - availableWorkers > 0 || ThreadPool.PendingWorkItemCount > 0)
            {
                _backgroundBusyAtMs = now;
            }
            return now - _backgroundBusyAtMs;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
            while (true)
            {
                Action work = null;
                Timer timer = null;
                lock (_lock)
                {
                    while (work == null && timer == null)
                    {
                        long now = NowMs;
                        if (_queue.Count > 0)
                        {
                            work = _queue.Dequeue();
                            break;
                        }
                        long wait = -1;
                        foreach (var t in _timers)
                        {
                            if (t.DueMs <= now && (timer == null || t.DueMs < timer.DueMs))
                            {
                                timer = t;
                            }
                            long left = t.DueMs - now;
                            if (wait < 0 || left < wait)
                            {
                                wait = left;
                            }
                        }
                        if (timer != null)
                        {
                            _timers.Remove(timer);
                            break;
                        }
                        Monitor.Wait(_lock, wait < 0 ? Timeout.Infinite : (int)Math.Max(1, wait));
                    }
                    _busy = true;
                }
                try
                {
                    if (work != null)
                    {
                        work();
                    }
                    else if (timer.Callback())
                    {
                        lock (_lock)
                        {
                            timer.DueMs = NowMs + (long)timer.Interval.TotalMilliseconds;
                            _timers.Add(timer);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception from posted work or from a timer is reported, and the loop
                    // carries on. On Android's main thread an unhandled exception ends the app. A
                    // timer whose callback throws is not scheduled again, because the re-adding
                    // step is skipped.
                    Screen.ReportError(e);
                }
                try
                {
                    AfterWork?.Invoke();
                }
                catch (Exception e)
                {
                    Screen.ReportError(e);
                }
                lock (_lock)
                {
                    _busy = false;
                    _lastActivityMs = NowMs;
                }
            }
        }

        sealed class MainSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // The callback runs on the main thread and the caller blocks until it finishes.
                // The base SynchronizationContext.Send would run it directly on the calling
                // thread.
                MainThread.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                // This same instance is handed back, where the base class returns a new
                // SynchronizationContext. Every copy therefore still posts to the one main thread.
                return this;
            }
        }
    }

    /// <summary>
    /// The phone's network activity (HTTP requests in flight, from System.Net.Http's diagnostics):
    /// a page still loading is not idle yet.
    /// </summary>
    internal static class Network
    {
        static int _inFlight;
        static long _lastActivityMs;

        public static int InFlight => Volatile.Read(ref _inFlight);
        public static long LastActivityMs => Interlocked.Read(ref _lastActivityMs);

        public static void Watch()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnEvent), name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
                }
            }));
        }

        static void OnEvent(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref _inFlight);
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref _inFlight);
            }
            Interlocked.Exchange(ref _lastActivityMs, MainThread.NowMs);
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnNext(T value) => _next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
