/*
 * Converts ZXing decode results into the library's BarcodeResult objects, copying raw bytes, text,
 * format, metadata and result points; format and metadata keys are mapped by numeric enum cast, so
 * their values must match ZXing's.
 */
using Microsoft.Maui.Graphics;
using ZXing;

namespace DorvoTia.Maui.Barcode;

internal static class ZXingNetExtensions
{
    public static BarcodeResult ToBarcodeResult(this ZXing.Result result)
    {
        // Missing ZXing metadata gives an empty dictionary, while missing result points leave
        // PointsOfInterest null.
        return new BarcodeResult
        {
            Raw = result.RawBytes,
            Value = result.Text,
            Format = (BarcodeFormat)result.BarcodeFormat,
            Metadata = new Dictionary<MetadataType, object>(result?.ResultMetadata?.Select(md => new KeyValuePair<MetadataType, object>((MetadataType)md.Key, md.Value)) ?? new Dictionary<MetadataType, object>()),
            PointsOfInterest = result?.ResultPoints?.Select(p => new PointF(p.X, p.Y))?.ToArray()
        };
    }

    /// <summary>
    /// Null input gives null, and element order is kept.
    /// </summary>
    public static BarcodeResult[]? ToBarcodeResults(this ZXing.Result[]? results)
    {
        if (results == null)
            return null;

        return results?.Select(result => result.ToBarcodeResult())?.ToArray();
    }
}
