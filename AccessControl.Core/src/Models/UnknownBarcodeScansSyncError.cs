/*
 * Failure for syncing unknown-barcode scans, with a localised message; the event IDs go into
 * metadata under the EventIds key.
 */
using AccessControl.Resources.EventManagement;
using FluentResults;

namespace AccessControl.Core.Models;

public class UnknownBarcodeScansSyncError : IError
{
    public string Message => EventUpdate.ErrorMessage_FailedToDownloadEvent;
    public Dictionary<string, object> Metadata { get; } = new();

    public List<IError> Reasons => new();

    public UnknownBarcodeScansSyncError(IEnumerable<int> eventIds)
    {
        Metadata.Add("EventIds", eventIds);
    }
}
