/*
 * Camera view contract: an on/off switch and a per-frame event.
 */
namespace DorvoTia.Maui.Camera.Controls;

public interface ICameraView
{
    bool IsOn { get; set; }

    event EventHandler<CameraViewFrameEventArgs>? FrameReady;
}
