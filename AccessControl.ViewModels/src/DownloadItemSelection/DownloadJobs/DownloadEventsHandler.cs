/*
 * Runs a set of download jobs through three steps and a finish, at most three jobs at a time. A
 * semaphore lets only one run proceed at once, so a retry waits for any run in progress. The
 * constructor points each job's PerformRetryAsync at a new run in which that job alone gets the
 * retry flag.
 */
using DorvoTia.ApiClient.AccessControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public class DownloadEventsHandler : IDownloadHandler
{
    private readonly IEnumerable<IDownloadJob> _jobs;
    private CancellationToken _cancellationToken;
    private SemaphoreSlim _semaphoreSlim = new(1, 1);

    public DownloadEventsHandler(IEnumerable<IDownloadJob> jobs)
    {
        _jobs = jobs ?? throw new ArgumentNullException(nameof(jobs));
        foreach (var job in _jobs)
            job.PerformRetryAsync = () => RetryAsync(job);
    }

    public async Task HandleAsync(CancellationToken cancellationToken)
    {
        // Kept for later runs too, so retries started after HandleAsync use the same token.
        _cancellationToken = cancellationToken;
        await RunAsync();
    }

    private async Task RetryAsync(IDownloadJob job)
    {
        await RunAsync(job);
    }

    private async Task RunAsync(IDownloadJob retryJob = null)
    {
        var parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = 3, CancellationToken = _cancellationToken };
        await _semaphoreSlim.WaitAsync();
        try
        {
            _cancellationToken.ThrowIfCancellationRequested();

            // Only jobs not started, failed or cancelled are picked, so a retry also resumes other
            // unfinished jobs; a job stops at the first step whose status is not that step's
            // success.
            await Parallel.ForEachAsync(_jobs.Where(w => new[] { JobStatus.NotStarted, JobStatus.Failed, JobStatus.Cancelled }.Contains(w.Status)).ToArray(), parallelOptions, async (job, ct) =>
            {
                await job.RunStep1Async(job == retryJob, ct);
                if (job.Status != JobStatus.Step1Succeeded)
                    return;

                await job.RunStep2Async(job == retryJob, ct);
		        if (job.Status != JobStatus.Step2Succeeded)
                    return;

                await job.RunStep3Async(job == retryJob, ct);
		        if (job.Status != JobStatus.Step3Succeeded)
                    return;

                await job.FinishAsync();
            });

        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }
}
