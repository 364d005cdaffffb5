/*
 * Exposes a region of a camera frame's luminance bytes, held in a Java ByteBuffer, to ZXing as a
 * LuminanceSource. Rows are located using dataWidth as the distance between row starts. getRow and
 * Matrix copy bytes out by moving the buffer's position. Cropping returns a new instance over the
 * same buffer with shifted offsets, so all instances share one position cursor.
 */
using Java.Nio;
using ZXing;

namespace DorvoTia.Maui.Barcode;

public sealed class ByteBufferYUVLuminanceSource : BaseLuminanceSource
{
    private readonly ByteBuffer _yuv;
    private readonly int _dataWidth;
    private readonly int _dataHeight;
    private readonly int _left;
    private readonly int _top;

    /// <summary>
    /// dataWidth is the buffer's row length in bytes and may exceed width. The crop rectangle must
    /// lie inside dataWidth by dataHeight, or the constructor throws.
    /// </summary>
    public ByteBufferYUVLuminanceSource(ByteBuffer yuv, int dataWidth, int dataHeight, int left, int top, int width, int height)
        : base(width, height)
    {
        if (left < 0)
            throw new ArgumentException("Negative value", nameof(left));

        if (top < 0)
            throw new ArgumentException("Negative value", nameof(top));

        if (width < 0)
            throw new ArgumentException("Negative value", nameof(width));

        if (height < 0)
            throw new ArgumentException("Negative value", nameof(height));

        if ((left + width > dataWidth) || (top + height > dataHeight))
            throw new ArgumentException("Crop rectangle does not fit within image data.");

        _yuv = yuv;
        _dataWidth = dataWidth;
        _dataHeight = dataHeight;
        _left = left;
        _top = top;
    }

    public override byte[] getRow(int y, byte[] row)
    {
        if ((y < 0) || (y >= Height))
            throw new ArgumentException($"Requested row is outside the image: {y}", nameof(y));

        var width = Width;
        if ((row == null) || (row.Length < width))
            row = new byte[width];

        // For example, with dataWidth 640, top 5, left 10 and y 2, the read starts at 7 * 640 + 10
        // = 4490.
        var offset = ((y + _top) * _dataWidth) + _left;
        _yuv.Position(offset);
        _yuv.Get(row, 0, width);

        return row;
    }

    public override byte[] Matrix
    {
        get
        {
            var width = Width;
            var height = Height;
            var area = width * height;
            var matrix = new byte[area];
            var offset = (_top * _dataWidth) + _left;
            // When rows have no padding, the region is one contiguous block and is read in a
            // single call. Otherwise each row is copied separately and offset advances by a full
            // dataWidth.
            if (width == _dataWidth)
            {
                _yuv.Position(offset);
                _yuv.Get(matrix, 0, area);
            }
            else
            {
                for (int y = 0; y < height; y++)
                {
                    var outputOffset = y * width;
                    _yuv.Position(offset);
                    _yuv.Get(matrix, outputOffset, width);
                    offset += _dataWidth;
                }
            }
            return matrix;
        }
    }

    public override bool CropSupported => true;

    public override LuminanceSource crop(int left, int top, int width, int height)
    {
        return new ByteBufferYUVLuminanceSource(_yuv, _dataWidth, _dataHeight, _left + left, _top + top, width, height);
    }

    protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
    {
        return new PlanarYUVLuminanceSource(newLuminances, width, height, 0, 0, width, height, false);
    }
}
