// Stand-in for the Android host: the app's main (UI) thread, a loop that runs posted work in
// order, with the synchronization context and the MAUI dispatcher that post to it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

public sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private long _posted;

    public MainLoop()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public bool IsMainThread => Thread.CurrentThread == _thread;

    public bool IsDispatchRequired => !IsMainThread;

    /// <summary>Unhandled exceptions of posted work, as the platform would report them.</summary>
    public event Action<Exception>? Crashed;

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref _posted);
        try
        {
            return _queue.TryAdd(action);
        }
        catch (InvalidOperationException)
        {
            // The device is off.
            return false;
        }
    }

    /// <summary>Ends the loop once the work already posted has run.</summary>
    public void Stop() => _queue.CompleteAdding();

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    /// <summary>Runs the function on the main thread and waits for it.</summary>
    public T Invoke<T>(Func<T> function)
    {
        if (IsMainThread)
        {
            return function();
        }

        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(function()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    /// <summary>Waits until the work posted so far, and what it posted in turn, has run, or until the condition holds.</summary>
    public void Settle(TimeSpan? quiet = null, Func<bool>? until = null)
    {
        var wait = quiet ?? TimeSpan.FromMilliseconds(300);
        // Quiet means nothing was posted over three checks in a row; work on other threads (a
        // network call, say) posts its result back here when it ends.
        var deadline = DateTime.UtcNow.AddSeconds(3);
        var quietChecks = 0;
        while (quietChecks < 3 && DateTime.UtcNow < deadline && until?.Invoke() != true)
        {
            var posted = Interlocked.Read(ref _posted);
            Thread.Sleep(wait);
            if (!Task.Run(() => Invoke(() => { })).Wait(TimeSpan.FromSeconds(10)))
            {
                Console.Error.WriteLine("(the main thread is blocked)");
                return;
            }

            quietChecks = Interlocked.Read(ref _posted) == posted + 1 ? quietChecks + 1 : 0;
        }
    }

    private void Run()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crashed?.Invoke(ex);
            }
        }
    }

    private sealed class Timer(MainLoop loop) : IDispatcherTimer
    {
        private System.Threading.Timer? _timer;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => _timer != null;

        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ =>
            {
                loop.Dispatch(() => Tick?.Invoke(this, EventArgs.Empty));
                if (!IsRepeating)
                {
                    Stop();
                }
            }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
