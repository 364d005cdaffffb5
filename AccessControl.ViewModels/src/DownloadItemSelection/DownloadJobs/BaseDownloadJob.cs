/*
 * Serves as the shared base for download jobs that a handler drives through three steps and a
 * finish. The Run methods only forward to the subclass step hooks, which report progress by
 * setting the observable status and percentage properties. Any change to download percentage,
 * install percentage or status raises ProgressChanged. Retrying is delegated to whatever
 * PerformRetryAsync holds, and that delegate is assigned from outside.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public abstract partial class BaseDownloadJob : ObservableObject, IDownloadJob
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NumberOfItemsDisplay))]
    private int _numberOfItems;

    [ObservableProperty]
    private string _title = string.Empty;

    public virtual string DateTimeDisplay { get; set; } = string.Empty;

    [ObservableProperty]
    private double _downloadPercentage;

    [ObservableProperty]
    private double _installPercentage;

    [ObservableProperty]
    private JobStatus _status;

    public abstract string NumberOfItemsDisplay { get; }

    public event EventHandler? ProgressChanged;

    public async Task RunStep1Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        await PerformStep1Async(retry, cancellationToken);
    }

    public async Task RunStep2Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        await PerformStep2Async(retry, cancellationToken);
    }

    public async Task RunStep3Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        await PerformStep3Async(retry, cancellationToken);
    }

    /// <summary>
    /// Sets the final Succeeded status synchronously, and that status change raises ProgressChanged
    /// like any other.
    /// </summary>
    public Task FinishAsync()
    {
        Status = JobStatus.Succeeded;
        return Task.CompletedTask;
    }

    [RelayCommand]
    public async Task RetryAsync()
    {
        // With no delegate assigned, the command completes without doing anything.
        if (PerformRetryAsync != null)
        {
            await PerformRetryAsync();
        }
    }

    public Func<Task>? PerformRetryAsync { get; set; }

    protected abstract Task PerformStep1Async(bool retry = false, CancellationToken cancellationToken = default);
    protected abstract Task PerformStep2Async(bool retry = false, CancellationToken cancellationToken = default);
    protected abstract Task PerformStep3Async(bool retry = false, CancellationToken cancellationToken = default);

    protected void OnProgressChanged()
    {
        ProgressChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The toolkit calls these hooks only after the generated setter stores a different value, so
    /// setting the same value again raises no event.
    /// </summary>
    partial void OnDownloadPercentageChanged(double value)
    {
        OnProgressChanged();
    }

    partial void OnInstallPercentageChanged(double value)
    {
        OnProgressChanged();
    }

    partial void OnStatusChanged(JobStatus value)
    {
        OnProgressChanged();
    }
}
