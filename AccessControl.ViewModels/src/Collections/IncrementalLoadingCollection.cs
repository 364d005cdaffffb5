/*
 * Keeps an observable list of items that grows one page at a time from an IIncrementalSource, for
 * bindable incremental scrolling. LoadMoreItemsCommand and RefreshCommand both lead to the private
 * LoadMoreItemsAsync, which takes a one-slot semaphore, asks LoadDataAsync for the page at
 * CurrentPageIndex, appends the items and updates Total. IsLoading and IsRefreshing act as
 * reentrancy flags: while either is set, further load or refresh calls return at once instead of
 * queueing. A page that comes back empty, fails or is cancelled sets HasMoreItems to false, which
 * disables LoadMoreItemsCommand until RefreshAsync clears the list and restarts at page zero.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.ViewModels.Collections;

/// <summary>
/// Outcome of one load: Count is how many items were appended and Total is the overall count the
/// source reported, both zero when the call was skipped because a load or refresh was already
/// running.
/// </summary>
public record LoadMoreItemsResult
{
    public int Total { get; set; }

    public uint Count { get; init; }
}

public class IncrementalLoadingCollection<TSource, TItem> : ObservableCollection<TItem>
    where TSource : IIncrementalSource<TItem>
{
    private readonly TSource _source;
    private readonly SemaphoreSlim _mutex = new(1);
    private bool _isLoading;
    private bool _isRefreshing;
    private bool _hasMoreItems;
    private int _total;
    /// <summary>
    /// Token of the most recent load; RefreshAsync reuses it, and HasMoreItems reads false while it
    /// is cancelled.
    /// </summary>
    private CancellationToken _cancellationToken;

    public Action<Exception> OnError { get; set; }

    protected int ItemsPerPage { get; }

    protected int CurrentPageIndex { get; set; }

    public int LoadMoreItemsTreshold { get; }

    public IAsyncRelayCommand LoadMoreItemsCommand { get; }

    public IAsyncRelayCommand RefreshCommand { get; }

    public bool IsLoading
    {
        get => _isLoading;
        private set
        {
            if (value != _isLoading)
            {
                _isLoading = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set
        {
            if (value != _isRefreshing)
            {
                _isRefreshing = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRefreshing)));
            }
        }
    }

    public bool HasMoreItems
    {
        get => _cancellationToken.IsCancellationRequested ? false : _hasMoreItems;
        private set
        {
            if (value != _hasMoreItems)
            {
                _hasMoreItems = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasMoreItems)));
                LoadMoreItemsCommand.NotifyCanExecuteChanged();
            }
        }
    }

    public int Total
    {
        get => _total;
        private set
        {
            if (value != _total)
            {
                _total = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Total)));
            }
        }
    }

    /// <summary>
    /// The collection's own property changes (IsLoading, Total, ...), open to its owners.
    /// </summary>
    public new event PropertyChangedEventHandler PropertyChanged
    {
        add => base.PropertyChanged += value;
        remove => base.PropertyChanged -= value;
    }

    public IncrementalLoadingCollection(TSource source,
                                        int itemsPerPage = 20,
                                        Action<Exception> onError = null,
                                        int loadMoreItemsTreshold = 7)
    {
        _source = source ?? throw new ArgumentNullException(nameof(source));
        OnError = onError;
        ItemsPerPage = itemsPerPage;
        _hasMoreItems = true;
        LoadMoreItemsTreshold = loadMoreItemsTreshold;
        LoadMoreItemsCommand = new AsyncRelayCommand(() => LoadMoreItemsAsync(), () => HasMoreItems);
        RefreshCommand = new AsyncRelayCommand(() => RefreshAsync(), () => true);

        LoadMoreItemsTreshold = loadMoreItemsTreshold;
    }

    public Task<LoadMoreItemsResult> LoadMoreItemsAsync()
    {
        // Returns an empty result rather than waiting, so a request that arrives during a load is
        // dropped, not queued.
        if (IsLoading || IsRefreshing)
            return Task.FromResult(new LoadMoreItemsResult());

        // A default token that can never be cancelled, so a plain load-more cannot be stopped from
        // outside.
        return LoadMoreItemsAsync(new CancellationToken(false));
    }

    public Task RefreshAsync()
    {
        if (IsLoading || IsRefreshing)
            return Task.CompletedTask;

        // Set before Clear so any load-more triggered while the list empties returns early;
        // HasMoreItems is reset so the command is enabled again.
        IsRefreshing = true;
        HasMoreItems = true;

        Clear();

        CurrentPageIndex = 0;
        return LoadMoreItemsAsync(_cancellationToken);
    }

    protected virtual async Task<(int, System.Collections.Generic.IEnumerable<TItem>)> LoadDataAsync(CancellationToken cancellationToken)
    {
        var source = _source;
        // The index advances only after a successful fetch, so a failed page is requested again on
        // the next load; with 20 per page the first call asks for page 0 and the next for page 1.
        return await source.GetPagedItemsAsync(CurrentPageIndex, ItemsPerPage, cancellationToken).ContinueWith(t =>
        {
            if (t.IsFaulted)
                throw t.Exception;

            if (t.IsCompletedSuccessfully)
                CurrentPageIndex++;

            return t.Result;
        }, cancellationToken);
    }

    private async Task<LoadMoreItemsResult> LoadMoreItemsAsync(CancellationToken cancellationToken)
    {
        var resultCount = 0u;
        var total = 0;
        _cancellationToken = cancellationToken;
        // The wait happens before the try block, so the release in finally only pairs with a wait
        // that succeeded.
        await _mutex.WaitAsync(_cancellationToken);
        try
        {
            if (!_cancellationToken.IsCancellationRequested)
            {
                (int total, System.Collections.Generic.IEnumerable<TItem> items) data = default;

                // Cancellation is swallowed; other exceptions go to OnError when one is set and
                // otherwise propagate out of the load after finally has reset the flags.
                try
                {
                    IsLoading = true;
                    var loaded = await LoadDataAsync(_cancellationToken);
                    // ToList materialises the page once, so Any, Count and the loop below do not
                    // enumerate the source's sequence again.
                    data = (loaded.Item1, loaded.Item2?.ToList());
                }
                catch (OperationCanceledException) { }
                catch (Exception e) when (OnError is not null)
                {
                    OnError?.Invoke(e);
                }

                // After a swallowed failure data is still default, so total is 0 and the list
                // counts as exhausted.
                total = data.total;

                if (data.items?.Any() == true && !_cancellationToken.IsCancellationRequested)
                {
                    resultCount = (uint)data.items.Count();
                    foreach (var item in data.items)
                    {
                        Add(item);
                    }
                }
                else
                {
                    HasMoreItems = false;
                }
            }
        }
        finally
        {
            IsLoading = false;
            IsRefreshing = false;
            _mutex.Release();
        }

        // Published after the semaphore is released; a skipped or failed load sets it to 0.
        Total = total;

        return new LoadMoreItemsResult { Count = resultCount, Total = total };
    }
}
