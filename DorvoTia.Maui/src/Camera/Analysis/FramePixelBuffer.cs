using Java.Nio;
using Microsoft.Maui.Graphics;

namespace DorvoTia.Maui.Camera.Analysis
{
    /// <summary>
    /// Size holds the frame's width and height in pixels.
    /// </summary>
    public record FramePixelBuffer
    {
        public Size Size { get; init; }
        public ByteBuffer? Data { get; init; }
    }
}
