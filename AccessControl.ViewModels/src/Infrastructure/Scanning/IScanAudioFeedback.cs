/*
 * Plays audible feedback for an accepted or a rejected scan.
 */
namespace AccessControl.ViewModels.Infrastructure.Scanning;

public interface IScanAudioFeedback
{
    Task Accept();
    Task Reject();
}
