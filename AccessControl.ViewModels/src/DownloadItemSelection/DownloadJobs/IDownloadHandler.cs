/*
 * Performs a single asynchronous download operation that honours a cancellation token.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;
public interface IDownloadHandler
{
    Task HandleAsync(CancellationToken cancellationToken);
}
