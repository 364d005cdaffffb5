/*
 * Flag values for barcode symbologies. Each member is a distinct bit, so several formats can be
 * combined with bitwise OR into one value.
 */
namespace DorvoTia.Maui.Barcode;

[Flags]
public enum BarcodeFormat
{
    Aztec = 0x0001,
    Codabar = 0x0002,
    Code39 = 0x0004,
    Code93 = 0x0008,
    Code128 = 0x0010,
    DataMatrix = 0x0020,
    Ean8 = 0x0040,
    Ean13 = 0x0080,
    Itf = 0x0100,
    MaxiCode = 0x0200,
    Pdf417 = 0x0400,
    QrCode = 0x0800,
    Rss14 = 0x1000,
    RssExpanded = 0x2000,
    UpcA = 0x4000,
    UpcE = 0x8000,
    UpcEanExtension = 0x010000,
    Msi = 0x020000,
    Plessey = 0x040000,
    Imb = 0x080000,
    PharmaCode = 0x100000
}
