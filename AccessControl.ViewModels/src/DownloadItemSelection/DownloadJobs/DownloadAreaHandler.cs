/*
 * Runs a fixed set of download jobs through three steps and a final finish, running each step in
 * parallel for at most three jobs at once. A step only starts once the earlier steps leave no job
 * behind, so one failing job holds back the whole set until it is retried. The constructor hooks
 * each job's retry to rerun the whole sequence. A semaphore makes the first run and any retries
 * take turns, and the status filters skip jobs that have already advanced.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public class DownloadAreaHandler : IDownloadHandler
{
    private readonly IEnumerable<IDownloadJob> _jobs;

    /// <summary>
    /// HandleAsync stores this token and later retries reuse it; before HandleAsync runs, it holds
    /// the default token, which never cancels.
    /// </summary>
    private CancellationToken _cancellationToken;

    private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

    public DownloadAreaHandler(IEnumerable<IDownloadJob> jobs)
    {
        _jobs = jobs ?? throw new ArgumentNullException(nameof(jobs));

        foreach (var job in jobs)
        {
            // Overwrites any retry delegate the job already had, and only the matching job gets
            // retry = true when the steps run.
            job.PerformRetryAsync = () => RetryAsync(job);
        }
    }

    public async Task HandleAsync(CancellationToken cancellationToken)
    {
        _cancellationToken = cancellationToken;

        await RunAsync();
    }

    private async Task RetryAsync(IDownloadJob job)
    {
        await RunAsync(job);
    }

    private async Task RunAsync(IDownloadJob? retryJob = null)
    {
        var options = new ParallelOptions
        {
            MaxDegreeOfParallelism = 3,
            CancellationToken = _cancellationToken
        };

        // The wait itself takes no token, so a retry queues behind a running pass even after
        // cancellation, then throws on the next line.
        await _semaphoreSlim.WaitAsync();

        try
        {
            _cancellationToken.ThrowIfCancellationRequested();

            // ToArray fixes the set of jobs before any of them changes status while running, and
            // Failed or Cancelled jobs start again from step 1.
            await Parallel.ForEachAsync(
                _jobs.Where(w => new[] { JobStatus.NotStarted, JobStatus.Failed, JobStatus.Cancelled }.Contains(w.Status)).ToArray(),
                options,
                async (job, ct) =>
                {
                    await job.RunStep1Async(job == retryJob, ct);
                });

            // Any job that is still unstarted, failed or cancelled stops the pass before step 2.
            if (_jobs.Any(a => new[] { JobStatus.NotStarted, JobStatus.Failed, JobStatus.Cancelled }.Contains(a.Status)))
            {
                return;
            }

            await Parallel.ForEachAsync(
                _jobs.Where(w => new[] { JobStatus.Step1Succeeded }.Contains(w.Status)).ToArray(),
                options,
                async (job, ct) =>
                {
                    await job.RunStep2Async(job == retryJob, ct);
                });

            if (_jobs.Any(a => new[] { JobStatus.Failed, JobStatus.Cancelled }.Contains(a.Status)))
            {
                return;
            }

            await Parallel.ForEachAsync(
                _jobs.Where(w => new[] { JobStatus.Step2Succeeded }.Contains(w.Status)).ToArray(),
                options,
                async (job, ct) =>
                {
                    await job.RunStep3Async(job == retryJob, ct);
                });

            // Finishing needs every job at Step3Succeeded; for example, two done and one failed
            // leaves all three unfinished.
            if (_jobs.Any(a => a.Status != JobStatus.Step3Succeeded))
            {
                return;
            }

            await Parallel.ForEachAsync(
                _jobs,
                options,
                async (job, ct) =>
                {
                    await job.FinishAsync();
                });
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }
}
