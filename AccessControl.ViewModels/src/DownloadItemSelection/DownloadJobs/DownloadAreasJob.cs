/*
 * Downloads one area configuration and its areas and saves them locally, reporting progress
 * through the base job's percentages. Only step 2 does any work; steps 1 and 3 just mark
 * themselves succeeded so the handler moves on. Each step 2 run takes its services from a fresh DI
 * scope, and it clears the stored area configuration before downloading anything.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Resources.Download;
using AccessControl.Resources.Update;
using Microsoft.Extensions.DependencyInjection;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public class DownloadAreasJob : BaseDownloadJob
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public long AreaConfigurationId { get; }

    public DownloadAreasJob(long areaConfigurationId, IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));

        Title = Update.Label_AreaConfiguration;
        AreaConfigurationId = areaConfigurationId;
    }

    /// <summary>
    /// Formats the localized count text with NumberOfItems, which step 2 sets from the number of
    /// downloaded areas.
    /// </summary>
    public override string NumberOfItemsDisplay => string.Format(Update.Label_NumberOfAreas_Format, NumberOfItems);

    protected override Task PerformStep1Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        Status = JobStatus.Step1Succeeded;

        return Task.CompletedTask;
    }

    protected override async Task PerformStep2Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        // Starting at InProgress with both bars at zero resets progress on a retry, and the
        // finally block relies on InProgress to detect an exit with no outcome.
        Status = JobStatus.InProgress;
        DownloadPercentage = 0;
        InstallPercentage = 0;

        try
        {

        using var scope = _serviceScopeFactory.CreateScope();

        var downloadService = scope.ServiceProvider.GetRequiredService<IEventDownloadService>();
        var installService = scope.ServiceProvider.GetRequiredService<IEventInstallService>();
        var removalService = scope.ServiceProvider.GetRequiredService<IEventRemovalService>();

        // Clearing comes first, so any failure later in this method leaves the previous
        // configuration already removed.
        var removeResult = await removalService.ClearAreaConfigurationAsync(cancellationToken).ConfigureAwait(false);
        if (!removeResult.IsSuccess)
        {
            Status = JobStatus.Failed;

            return;
        }

        // This result is used as it is; download progress moves to 50 after it and to 100 once the
        // areas arrive.
        var areaConfiguration = await downloadService.GetAreaConfigurationAsync(AreaConfigurationId, cancellationToken);
        DownloadPercentage = 50;

        var areaResult = await downloadService.GetAreasAsync(AreaConfigurationId, cancellationToken);
        if (areaResult.IsSuccess)
        {
            NumberOfItems = areaResult.Value.Count;
            DownloadPercentage = 100;
        }
        else
        {
            Status = JobStatus.Failed;

            return;
        }

        // If cancellation was requested, nothing is saved and the status becomes Failed.
        if (!cancellationToken.IsCancellationRequested)
        {
            await installService.SaveAreaConfigurationAsync(areaConfiguration, cancellationToken);
            // The first install share is one part out of AreaIds.Count + 1; with 3 area IDs that
            // is 100 / 4 = 25 percent before the areas are saved.
            InstallPercentage = (double)100 / (areaConfiguration.AreaIds.Count + 1);

            // Id is read with !, so a null Id throws here, and the finally block then turns the
            // status, still InProgress, into Failed.
            var result = await installService.SaveAreasAsync(areaConfiguration.Id!.Value, areaResult.Value, cancellationToken);
            if (result.IsSuccess)
            {
                Status = JobStatus.Step2Succeeded;
                InstallPercentage = 100;

                return;
            }

            Status = JobStatus.Failed;
        }
        }
        finally
        {
            // Covers every path that leaves without setting a result, such as an exception from a
            // service call, and marks the job Failed.
            if (Status == JobStatus.InProgress)
            {
                Status = JobStatus.Failed;
            }
        }
    }

    protected override Task PerformStep3Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        Status = JobStatus.Step3Succeeded;

        return Task.CompletedTask;
    }
}
