/*
 * Scan sync outcome; counts and the sync id are null after a failed run.
 */
namespace AccessControl.ViewModels.Sync;

public class ScanSyncResult : SyncResult
{
    public long? NewSyncId { get; init; }

    public int? ScansAdded { get; init; }

    public int? BarcodesAdded { get; init; }

    public int? ScansSent { get; init; }
}
