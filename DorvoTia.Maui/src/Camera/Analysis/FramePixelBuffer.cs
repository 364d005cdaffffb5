using Java.Nio;
using Microsoft.Maui.Graphics;

namespace DorvoTia.Maui.Camera.Analysis
{
    /// <summary>
    /// Size holds the frame's width and height in pixels; RowStride is the bytes from one row of
    /// Data to the next, which can exceed the width.
    /// </summary>
    public record FramePixelBuffer
    {
        public Size Size { get; init; }
        public int RowStride { get; init; }
        public ByteBuffer? Data { get; init; }
    }
}
