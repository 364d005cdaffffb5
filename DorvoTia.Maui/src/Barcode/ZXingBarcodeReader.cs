/*
 * Adapts ZXing's generic reader to IBarcodeReader. Settings from BarcodeReaderOptions are copied
 * into the ZXing reader when Options is assigned. Each frame is wrapped as a luminance source and
 * decoded for one result or several.
 */
namespace DorvoTia.Maui.Barcode;

using DorvoTia.Maui.Camera.Analysis;
using ZXing;
using ZXing.Common;

public class ZXingBarcodeReader : IBarcodeReader
{
    private ZXing.BarcodeReaderGeneric _zxingReader;
    private BarcodeReaderOptions? _options = null;

    public ZXingBarcodeReader()
    {
        _zxingReader = new ZXing.BarcodeReaderGeneric();
    }

    public BarcodeReaderOptions Options
    {
        // A default created here is not copied into the ZXing reader, because only the setter
        // applies settings.
        get => _options ?? (_options = new BarcodeReaderOptions());
        set
        {
            _options = value;

            _zxingReader.Options.PossibleFormats = BarcodeFormats.ToZXingList(_options.Formats);
            _zxingReader.Options.TryHarder = _options.TryHarder;
            _zxingReader.AutoRotate = _options.AutoRotate;
            _zxingReader.Options.TryInverted = _options.TryInverted;
        }
    }

    public BarcodeResult?[]? Decode(DorvoTia.Maui.Camera.Analysis.FramePixelBuffer image)
    {
        var with = (int)image.Size.Width;
        var height = (int)image.Size.Height;

        LuminanceSource source = null!;
        // The whole frame is scanned without cropping; rows are read a row stride apart.
        source = new ByteBufferYUVLuminanceSource(image.Data, image.RowStride, height, 0, 0, with, height);

        if (Options.Multiple)
        {
            var results = _zxingReader.DecodeMultiple(source);

            return results?.ToBarcodeResults();
        }
        else
        {
            var result = _zxingReader.Decode(source)?.ToBarcodeResult();

            // A failed single decode yields null rather than an empty array.
            return result != null ? new[] { result } : null;
        }
    }
}
