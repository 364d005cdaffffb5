/*
 * Event arguments that carry one camera frame's pixel buffer in the readonly Data field.
 */
using DorvoTia.Maui.Camera.Analysis;

namespace DorvoTia.Maui.Camera.Controls
{
    public class CameraViewFrameEventArgs(FramePixelBuffer pixelBuffer) : EventArgs
    {
        public readonly FramePixelBuffer Data = pixelBuffer;
    }
}
