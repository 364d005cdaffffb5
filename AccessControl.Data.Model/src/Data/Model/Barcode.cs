using DorvoTia.Scanning.Models.Abstractions;

namespace AccessControl.Data.Model;

/// <summary>
/// OrderId and ImportedOrderId are both nullable, so a barcode may exist with no local order, no
/// imported order, or both.
/// </summary>
public class Barcode : IBarcode
{
    public long Id { get; set; }

    public string Code { get; set; }

    public long EventId { get; set; }

    public string TicketTypeId { get; set; }

    /// <summary>
    /// MaxScans is nullable, so code reading it has to handle a barcode that carries no limit
    /// value.
    /// </summary>
    public int? MaxScans { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsValid { get; set; }

    public BarcodeType SeeBarcodeType { get; set; }

    /// <summary>
    /// The local Order.Id, not the server's order id.
    /// </summary>
    public int? OrderId { get; set; }

    /// <summary>
    /// The server's external barcode id; the link itself is ImportedOrder.BarcodeId.
    /// </summary>
    public long? ImportedOrderId { get; set; }

    public string? HoldFlag { get; set; }

    public bool IsSeated { get; set; }

    public string? Block { get; set; }

    public string? Row { get; set; }

    public string? Seat { get; set; }

    public virtual TicketType TicketType { get; set; }

    public virtual Event Event { get; set; }

    public virtual Order Order { get; set; }

    public virtual ImportedOrder ImportedOrder { get; set; }

    public virtual BarcodeResetOptions BarcodeResetOptions { get; set; }

    public virtual ICollection<Scan> Scans { get; set; }
}
