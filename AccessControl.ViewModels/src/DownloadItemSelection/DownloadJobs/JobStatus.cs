/*
 * Lifecycle of a download job, including the success state reached after each of three steps.
 */
namespace AccessControl.ViewModels.DownloadItemSelection.DownloadJobs;

public enum JobStatus
{
    NotStarted,
    InProgress,
    Failed,
    Cancelled,
    Step1Succeeded,
    Step2Succeeded,
    Step3Succeeded,
    Succeeded
}
