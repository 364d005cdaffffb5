/*
 * Drives a paged list for infinite scrolling: caller-supplied delegates fetch a page, judge
 * success, give the page count and source items, and map each item. DoFetch runs them to fill the
 * collection that Items exposes read-only. ThresholdReachedCommand advances PageIndex before
 * fetching, while RefreshCommand refetches at the current index and then clears IsRefreshing on
 * the main thread. Changes to IsLoading, PageIndex and TotalPages re-evaluate the commands'
 * can-execute state.
 */
using System.Collections.ObjectModel;
using AccessControl.ViewModels.Infrastructure;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels;

public class InfiniteScrollViewModel<TFetchedResult, TSourceItem, TListItem> : ObservableObject
{
    private bool _isLoading;
    private bool _isRefreshing;
    private int _pageIndex;
    private int _totalPages;
    private RelayCommand? _thresholdReachedCommand;
    private RelayCommand? _refreshCommand;
    private int? _remainingItemsThreshold;
    private readonly ObservableCollection<TListItem>? _items;
    /// <summary>
    /// Lets one DoFetch run its fetch and list update at a time; a second call waits until the
    /// first releases it in its finally block.
    /// </summary>
    private SemaphoreSlim _semaphoreSlim = new(1, 1);
    private readonly ISchedulerProvider _schedulerProvider;

    public InfiniteScrollViewModel(ISchedulerProvider schedulerProvider)
    {
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(_schedulerProvider));
        Items = new ReadOnlyObservableCollection<TListItem>(_items ??= []);
    }

    public ReadOnlyObservableCollection<TListItem> Items { get; }

    public int PageIndex
    {
        get => _pageIndex;
        private set
        {
            if (SetProperty(ref _pageIndex, value))
                ThresholdReachedCommand.NotifyCanExecuteChanged();
        }
    }

    public int? RemainingItemsThreshold
    {
        get => _remainingItemsThreshold;
        set => SetProperty(ref _remainingItemsThreshold, value);
    }

    public int TotalPages
    {
        get => _totalPages;
        private set
        {
            if (SetProperty(ref _totalPages, value))
                ThresholdReachedCommand.NotifyCanExecuteChanged();
        }
    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            if (SetProperty(ref _isLoading, value))
            {
                ThresholdReachedCommand.NotifyCanExecuteChanged();
                RefreshCommand.NotifyCanExecuteChanged();
            }
        }
    }

    public bool IsRefreshing
    {
        get => _isRefreshing;
        set => SetProperty(ref _isRefreshing, value);
    }
    /// <summary>
    /// Enabled only while nothing is loading and pages remain. With TotalPages 3 it runs from
    /// PageIndex 0, 1 and 2, fetching pages 1 to 3, and disables itself at 3 because 3 &lt; 3
    /// fails.
    /// </summary>
    public RelayCommand ThresholdReachedCommand => _thresholdReachedCommand ??= new RelayCommand(
        async () =>
        {
            IsLoading = true;
            try
            {
                // Fetch is given only a token, so the index is advanced first, where the delegate
                // can read it.
                PageIndex++;
                OnThresholdReached?.Invoke();
                // The fetch runs on the calling thread, and DoFetch sends its IsLoading changes
                // to the main thread.
                await DoFetch();
            }
            finally
            {

                IsLoading = false;
            }

        }, () => !_isLoading && _pageIndex < _totalPages);

    /// <summary>
    /// Keeps PageIndex, so the list is replaced only when it is 0; at a later page the fetched
    /// items are appended.
    /// </summary>
    public RelayCommand RefreshCommand => _refreshCommand ??= new RelayCommand(
         async () =>
         {
             await DoFetch();

             _schedulerProvider.ScheduleOnMainThread(() =>
             {
                 IsRefreshing = false;
             });
         }, () => !_isLoading);

    public Action OnThresholdReached { get; set; }

    public Func<CancellationToken, Task<TFetchedResult>> Fetch { get; set; }

    public Func<TSourceItem, TListItem> Map { get; set; }

    public Func<TFetchedResult, bool> IsSuccessDescriptor { get; set; }

    public Func<TFetchedResult, int> TotalPagesDescriptor { get; set; }

    public Func<TFetchedResult, IEnumerable<TSourceItem>> SourceItemDescriptor { get; set; }

    public Action OnError { get; set; }

    public Action<Exception> OnException { get; set; }

    public Func<CancellationToken> TokenAction { get; set; }

    public void ResetPageIndex() => PageIndex = 0;
    public void ClearItems()
    {
        _items.Clear();
        ResetPageIndex();
        OnPropertyChanged(nameof(Items));
    }

    public async Task DoFetch(CancellationToken? cancellationToken = null)
    {
        // Without a token, TokenAction supplies one, and CancellationToken.None is used when that
        // is unset too.
        if (cancellationToken == null || !cancellationToken.HasValue)
        {
            cancellationToken = TokenAction?.Invoke();
        }
        _schedulerProvider.ScheduleOnMainThread(() => { IsLoading = true; });

        await _semaphoreSlim.WaitAsync();

        try
        {
            var fetchResult = await Fetch(cancellationToken ?? CancellationToken.None);
            var isSuccess = true;
            if (IsSuccessDescriptor is not null)
            {
                isSuccess = IsSuccessDescriptor(fetchResult);
            }
            // With no IsSuccessDescriptor every result counts as success and OnError is never
            // called.
            if (isSuccess)
            {
                TotalPages = TotalPagesDescriptor(fetchResult);
                // Page 0 means a fresh load, so earlier items are dropped before the new ones are
                // added.
                if (_pageIndex == 0)
                {
                    _items.Clear();
                }
                foreach (var sourceItem in SourceItemDescriptor(fetchResult))
                {
                    // Cancelling mid-loop keeps the items already added; the exception is
                    // swallowed below without calling OnError or OnException.
                    cancellationToken?.ThrowIfCancellationRequested();

                    _items.Add(Map(sourceItem));
                }
                OnPropertyChanged(nameof(Items));
            }
            else OnError?.Invoke();
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Exceptions from any delegate land here; with no OnException they are swallowed.
            OnException?.Invoke(ex);
        }
        finally
        {
            _semaphoreSlim.Release();
        }


        _schedulerProvider.ScheduleOnMainThread(() => { IsLoading = false; });
    }
}
