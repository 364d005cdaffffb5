/*
 * Contract for decoding a camera frame's pixels into zero or more barcode results.
 */
using DorvoTia.Maui.Camera.Analysis;

namespace DorvoTia.Maui.Barcode;

public interface IBarcodeReader
{
    BarcodeResult?[]? Decode(FramePixelBuffer image);
}
