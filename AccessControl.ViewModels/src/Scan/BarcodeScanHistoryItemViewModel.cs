/*
 * A scan history list entry that also records which event the scan belonged to.
 */
namespace AccessControl.ViewModels.Scan;

public class BarcodeScanHistoryItemViewModel : ScanHistoryItemViewModelBase
{
    public BarcodeScanHistoryItemViewModel()
    {
    }

    public long EventId { get; set; }
}
