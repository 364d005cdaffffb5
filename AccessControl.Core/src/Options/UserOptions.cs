/*
 * Per-user defaults for the two sync rates and the maximum barcode characters.
 */
namespace AccessControl.Core.Options;

public class UserOptions
{
    public int DefaultRemoteSyncRate { get; set; }
    public int DefaultEventConfigurationSyncRate { get; set; }
    public int DefaultMaxBarcodeCharacters { get; set; }
}
