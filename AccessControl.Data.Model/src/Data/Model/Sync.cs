/*
 * Record of one sync run: its server id, its date, and counts of tickets added and of scans synced
 * and sent.
 */
namespace AccessControl.Data.Model;

public class Sync
{
    public int Id { get; set; }

    public long ServerSyncId { get; set; }

    public DateTime SyncDate { get; set; }

    public int LastAddedTicketsCount { get; set; }

    public int LastSyncedScansCount { get; set; }

    public int LastSentScansCount { get; set; }
}
