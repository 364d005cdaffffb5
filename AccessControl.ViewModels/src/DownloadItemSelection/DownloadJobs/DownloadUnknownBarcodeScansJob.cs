/*
 * Downloads the unknown barcode scans for a set of events and installs them, all within step 1;
 * steps 2 and 3 only set their success status so the handler goes on to FinishAsync. Step 1
 * creates a service scope per run, resolves the download and install services from it and disposes
 * them when the step ends. Progress is reported through DownloadPercentage and InstallPercentage,
 * which jump from 0 to 100 as each phase succeeds.
 */
using AccessControl.Core.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using DorvoTia.ApiClient.AccessControl;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public class DownloadUnknownBarcodeScansJob : BaseDownloadJob
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public long[] EventIds { get; set; }

    public DownloadUnknownBarcodeScansJob(long[] eventIds, IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        EventIds = eventIds;
    }

    public override string NumberOfItemsDisplay => string.Empty;

    protected override async Task PerformStep1Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        Status = JobStatus.InProgress;
        DownloadPercentage = 0;
        InstallPercentage = 0;

        using var scope = _serviceScopeFactory.CreateScope();
        var downloadService = scope.ServiceProvider.GetRequiredService<IEventDownloadService>();
        var installService = scope.ServiceProvider.GetRequiredService<IEventInstallService>();

        // The download service takes int ids, so each long id is narrowed with a cast.
        var evenIds = EventIds.Select(x => (int)x).ToArray();
        var result = await downloadService.DownloadUnknownBarcodeScansAsync(evenIds, cancellationToken);
        if (result.IsSuccess)
        {
	        // NumberOfItems comes from the downloaded collection and is set before the install
	        // runs.
	        NumberOfItems = result.Value.Count;
            DownloadPercentage = 100;
            // If cancellation comes after the download, the install is skipped and Status is set
            // to Cancelled, so the job does not stay in progress.
            if (!cancellationToken.IsCancellationRequested)
	        {
                var installResult = await installService.InstallUnknownBarcodeScansAsync(result.Value, cancellationToken);
                // A failed install marks the whole job Failed, leaving InstallPercentage at 0
                // while DownloadPercentage stays 100.
                if (installResult.IsSuccess)
                {
                    Status = JobStatus.Step1Succeeded;
                    InstallPercentage = 100;
		        }
		        else
		        {
                    Status = JobStatus.Failed;
                }
	        }
            else
            {
                Status = JobStatus.Cancelled;
            }
        }
        else
        {
	        // A failed download leaves both percentages at 0.
	        Status = JobStatus.Failed;
        }
    }

    protected override Task PerformStep2Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        Status = JobStatus.Step2Succeeded;
	    return Task.CompletedTask;
    }

    protected override Task PerformStep3Async(bool retry = false, CancellationToken cancellationToken = default)
    {
        Status = JobStatus.Step3Succeeded;
	    return Task.CompletedTask;
    }
}
