/*
 * Groups barcodes with one shared piece of information. The type argument is that information, and
 * the three classes below fill it for an order's customer, a hold flag and an external source.
 */
using AccessControl.Data.Model;

namespace AccessControl.Core.Models;

public class RelatedBarcodes<T>
{
    public T Information { get; set; }
    /// <summary>
    /// Each tuple holds a Barcode entity plus an unnamed string and int, so their meaning comes
    /// from the code that fills it.
    /// </summary>
    public IEnumerable<(Barcode, string, int)> Barcodes { get; set; }
}

public class CustomerInformation
{
    public string Name { get; set; }
    public string Postcode { get; set; }
    public int OrderRef { get; set; }
    public DateTime OrderDate { get; set; }
    public double OrderAmount { get; set; }
}

public class HoldInformation
{
    public string HoldFlag { get; set; }
}

public class ExternalBarcodeInformation
{
    public string Name { get; set; }
    public string Postcode { get; set; }
    public string Source { get; set; }
    public string TicketType { get; set; }
}
