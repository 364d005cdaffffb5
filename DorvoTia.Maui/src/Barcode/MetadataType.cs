/*
 * Kinds of extra metadata that can accompany a decoded barcode, with Other as the catch-all.
 */
namespace DorvoTia.Maui.Barcode;

public enum MetadataType
{
    Other,
    Orientation,
    ByteSegments,
    ErrorCorrectionLevel,
    IssueNumber,
    SuggestedPrice,
    PossibleCountry,
    UpcEanExtension,
    StructuredAppendSequence,
    StructuredAppendParity,
    Pdf417ExtraMetadata,
    AztecExtraMetadata
}
