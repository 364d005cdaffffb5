/*
 * Throttles barcode reads per sender: set it up with a callback, then report each scan.
 */
namespace AccesControl.Core.Services.Interfaces;

public interface IBarcodeReadThrottler
{
    void Initialize(object sender, Action<string> onThrottled);
    bool BarcodeScanned(object sender, string barcode);
}
