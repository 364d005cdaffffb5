namespace AccessControl.Data.Model;

public class ImportedOrder
{
    /// <summary>
    /// The server's external barcode id.
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// BarcodeId is the local Barcode.Id and carries the link. Barcode.ImportedOrderId holds this
    /// class's Id.
    /// </summary>
    public long BarcodeId { get; set; }

    public string? Source { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public string? PostCode { get; set; }

    public string? SeatInfo { get; set; }

    public virtual Barcode Barcode { get; set; }
}
