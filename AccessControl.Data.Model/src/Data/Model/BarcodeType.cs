/*
 * Barcode origin kinds; later names alias the first three values.
 */
namespace AccessControl.Data.Model;

public enum BarcodeType : int
{
    SOLD_BY_SEE,
    HELD,
    IMPORT,
    Default = SOLD_BY_SEE,
    OnHold = HELD,
    HoldTag = HELD,
    Imported = IMPORT,
    External = IMPORT,
}
