/*
 * Assembles an InfiniteScrollViewModel step by step: each fluent setter lazily creates a single
 * instance and writes one delegate or value onto it. Build checks that the required members are
 * present before returning that same instance. Build throws InvalidOperationException when Fetch,
 * Map, SourceItemDescriptor, TotalPagesDescriptor or RemainingItemsThreshold is missing, or when
 * OnError is set without IsSuccessDescriptor.
 */
using AccessControl.ViewModels.Infrastructure;

namespace AccessControl.ViewModels;

public class InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem>
{
    /// <summary>
    /// Created on first use by EnsureInitialized and never replaced, so repeated Build calls return
    /// the same object and setters called after Build still change it.
    /// </summary>
    private InfiniteScrollViewModel<TFetchedResult, TSourceItem, TListItem> _instance;
    private readonly ISchedulerProvider _schedulerProvider;

    public InfiniteScrollViewModelBuilder(ISchedulerProvider schedulerProvider)
    {
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
    }

    public InfiniteScrollViewModel<TFetchedResult, TSourceItem, TListItem> Build()
    {
        EnsureInitialized(_schedulerProvider);
        if (_instance.Fetch is null) throw new InvalidOperationException("Fetch must be set");
        if (_instance.Map is null) throw new InvalidOperationException("Map must be set");
        if (_instance.SourceItemDescriptor is null) throw new InvalidOperationException("SourceItemDescriptor must be set");
        if (_instance.TotalPagesDescriptor is null) throw new InvalidOperationException("TotalPagesDescriptor must be set");
        // Required here although the view model shown only stores it and raises a change
        // notification for it.
        if (_instance.RemainingItemsThreshold is null) throw new InvalidOperationException("RemainingItemsThreshold must be set");
        // Without IsSuccessDescriptor the view model treats every fetch as successful, so OnError
        // could never be called.
        if (_instance.OnError is not null && _instance.IsSuccessDescriptor is null) throw new InvalidOperationException("IsSuccessDescriptor must be set when OnError is provided");
        return _instance;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> OnThresholdReached(Action action)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.OnThresholdReached = action;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> Fetch(Func<CancellationToken, Task<TFetchedResult>> func)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.Fetch = func;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> Map(Func<TSourceItem, TListItem> func)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.Map = func;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> IsSuccessDescriptor(Func<TFetchedResult, bool> func)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.IsSuccessDescriptor = func;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> SourceItemsDescriptor(Func<TFetchedResult, IEnumerable<TSourceItem>> func)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.SourceItemDescriptor = func;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> TotalPagesDescriptor(Func<TFetchedResult, int> func)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.TotalPagesDescriptor = func;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> OnError(Action action)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.OnError = action;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> OnException(Action<Exception> action)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.OnException = action;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> RemainingItemsThreshold(int value)
    {
        EnsureInitialized(_schedulerProvider);
        _instance.RemainingItemsThreshold = value;
        return this;
    }

    public InfiniteScrollViewModelBuilder<TFetchedResult, TSourceItem, TListItem> WithTokenFactory(Func<CancellationToken> tokenAction)
    {
        EnsureInitialized(_schedulerProvider);
        // Unlike the other setters, this one rejects a null argument at once.
        _instance.TokenAction = tokenAction ?? throw new ArgumentNullException(nameof(tokenAction));
        return this;
    }

    /// <summary>
    /// Reads the instance without creating it, so a setter or Build must have run first; otherwise
    /// _instance is still null.
    /// </summary>
    public int PageIndex => _instance.PageIndex;


    private void EnsureInitialized(ISchedulerProvider schedulerProvider)
    {
        // Only the first call creates the view model; later calls keep the existing one.
        _instance ??= new InfiniteScrollViewModel<TFetchedResult, TSourceItem, TListItem>(_schedulerProvider);
    }
}
