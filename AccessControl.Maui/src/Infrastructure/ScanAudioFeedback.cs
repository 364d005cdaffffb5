using AccessControl.ViewModels.Infrastructure.Scanning;
using Android.Media;

namespace AccessControl.Maui.Infrastructure;

/// <summary>
/// Sounds an accepted or a rejected scan through the device's tone generator.
/// </summary>
public class ScanAudioFeedback : IScanAudioFeedback
{
    private const int Volume = 100;
    private const int DurationMilliseconds = 200;

    public Task Accept() => PlayAsync(Tone.PropAck);

    public Task Reject() => PlayAsync(Tone.SupError);

    private static async Task PlayAsync(Tone tone)
    {
        using var toneGenerator = new ToneGenerator(Android.Media.Stream.Notification, Volume);
        toneGenerator.StartTone(tone, DurationMilliseconds);
        await Task.Delay(DurationMilliseconds);
    }
}
