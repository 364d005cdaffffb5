/*
 * Describes a download job for display: title, item count and time texts, separate download and
 * install progress, and a status. It has three steps that each take a retry flag, a finish call,
 * and a retry command whose action callers assign.
 */
using CommunityToolkit.Mvvm.Input;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public interface IDownloadJob
{
    string Title { get; }
    string NumberOfItemsDisplay { get; }
    string DateTimeDisplay { get; set; }
    double DownloadPercentage { get; }
    double InstallPercentage { get; }
    JobStatus Status { get; }
    Task RunStep1Async(bool retry = false, CancellationToken cancellationToken = default);
    Task RunStep2Async(bool retry = false, CancellationToken cancellationToken = default);
    Task RunStep3Async(bool retry = false, CancellationToken cancellationToken = default);
    Task FinishAsync();
    IAsyncRelayCommand RetryCommand { get; }
    Func<Task>? PerformRetryAsync { set; }
}
