/*
 * Reset schedule for one barcode, implementing IResetOption from the scanning library.
 */
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Data.Model;

public class BarcodeResetOptions : IResetOption
{
    public int Id { get; set; }

    public long BarcodeId { get; set; }

    /// <summary>
    /// From always holds a value, while To and FrequencyMins may be absent.
    /// </summary>
    public DateTime From { get; set; }

    public DateTime? To { get; set; }

    public int? FrequencyMins { get; set; }

    public int IncrementAmount { get; set; }

    public IncrementType IncrementType { get; set; }

    public FrequencyType FrequencyType { get; set; }

    public ResetType ResetType { get; set; }

    public virtual Barcode Barcode { get; set; }
}
