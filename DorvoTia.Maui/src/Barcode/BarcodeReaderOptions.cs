/*
 * Immutable record of decoding settings set through init accessors; Formats is a flag set, and
 * Multiple defaults to false.
 */
namespace DorvoTia.Maui.Barcode
{
	public record BarcodeReaderOptions
    {
        public bool AutoRotate { get; init; }

        public bool TryHarder { get; init; }

        public bool TryInverted { get; init; }
        public BarcodeFormat Formats { get; init; }
        public bool Multiple { get; init; } = false;
    }
}
