namespace AccessControl.Data.Model;

public class Order
{
    /// <summary>
    /// Local key that Barcode.OrderId points at. Don't confuse it with the server's OrderId below.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// The server's order id.
    /// </summary>
    public int OrderId { get; set; }

    public string? Title { get; set; }

    public string? FirstName { get; set; }

    public string? LastName { get; set; }

    public string? PostCode { get; set; }

    public DateTime? OrderDate { get; set; }

    public double? OrderAmount { get; set; }

    public virtual ICollection<Barcode> Barcodes { get; set; }
}
