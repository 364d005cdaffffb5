using System.Collections.Concurrent;
using System.Reactive.Linq;

namespace AccessControl.ViewModels.Extensions;

/// <summary>
/// This class provides all the functions needed to convert an IEnumerable into an INotifyCollectionChanged form.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Constitute to, and observe the specified observable collection for changes. Polling at regular intervals to
    /// detect any changes during those sampling. The change notifications sent back to the observer are not
    /// fine-grained and triggers an observable collection reset the first time it is constituted.
    /// </summary>
    /// <typeparam name="T">The observable collection of  CollectionChanged notification.</typeparam>
    /// <param name="source">The source observable collection.</param>
    /// <param name="fetchSource">Fetch a fresh observable collection for comparison sampling. When fetchSource is null or
    /// if it returns a null observable collection, it get back to using the original source for comparison.</param>
    /// <param name="samplingFrequency">The amount of delay for each sampling, default is 500 milliseconds.</param>
    /// <returns>The observable collection object</returns>
    public static IObservable<(IReadOnlyList<T> Add, IReadOnlyList<T> Remove)> Watch<T>(
        this IEnumerable<T> source,
        Func<IEnumerable<T>>? fetchSource = null,
        TimeSpan samplingFrequency = default)
    {
        // Default to every 500 milliseconds if sampling frequency is not provided.
        if (samplingFrequency == default)
            samplingFrequency = TimeSpan.FromMilliseconds(500);

        // The timer starts now, so the first sample is taken at once. Each sample is copied into a
        // new list, and ticks with no additions or removals are filtered out before reaching
        // subscribers.
        return Observable.Timer(DateTimeOffset.Now, samplingFrequency)
            .Select(_ => fetchSource?.Invoke()?.ToList() ?? source.ToList())
            .Scan(new WatchState<T>(source), (accu, current) => accu.Diff(current))
            .Where(state => state.Added.Count > 0 || state.Removed.Count > 0)
            .Select(state => (state.Added, state.Removed));
    }
}

/// <summary>
/// This class hold the state for calculation of observable collection differences.
/// </summary>
internal class WatchState<T>
{
    /// <summary>
    /// Order does not matter here because only membership is compared.
    /// </summary>
    private readonly ConcurrentBag<T> _snapshot;

    /// <summary>
    /// Returns the list of added items.
    /// </summary>
    public IReadOnlyList<T> Added { get; private set; }

    /// <summary>
    /// Returns the list of removed items.
    /// </summary>
    public IReadOnlyList<T> Removed { get; private set; }

    /// <summary>
    /// This class hold the state for calculation of observable collection differences.
    /// </summary>
    /// <param name="values">The original source</param>
    public WatchState(IEnumerable<T> values)
    {
        // Seeded with the source, so the first sample is compared against it.
        _snapshot = new ConcurrentBag<T>(values);
    }

    /// <summary>
    /// Compare the current state against the new observable collection provided.
    /// </summary>
    /// <param name="items">The new observable collection to compare against.</param>
    /// <returns>The state that include the differences.</returns>
    public WatchState<T> Diff(IEnumerable<T> items)
    {
        var newList = items.ToList();
        IEnumerable<T> currentState = Enumerable.Empty<T>();
        IEnumerable<T> previousState = Enumerable.Empty<T>();
        if (newList.Count != _snapshot.Count || newList.Except(_snapshot).Any() || _snapshot.Except(newList).Any())
        {
            // Except uses set semantics, so duplicates collapse and each added or removed item
            // appears once.
            currentState = newList.Except(_snapshot);
            previousState = _snapshot.Except(newList);
        }
        Added = currentState.ToList();
        Removed = previousState.ToList();
        // The snapshot is replaced on every tick, even when nothing was reported, so the next tick
        // compares against this sample.
        Store(items);
        // Returns the same instance, so Scan mutates one shared state and Added and Removed are
        // overwritten on each tick.
        return this;
    }

    /// <summary>
    /// This method stores the items for comparison later.
    /// </summary>
    /// <param name="items">The items to store.</param>
    private void Store(IEnumerable<T> items)
    {
        _snapshot.Clear();
        foreach (var x in items)
            _snapshot.Add(x);
    }
}
