/*
 * Carries a scanned barcode and its scan configuration through MediatR as a request answered with
 * a ScanResult; a null barcode is rejected at construction.
 */
using AccessControl.Core.Services;
using AccessControl.ViewModels.Models;
using MediatR;

namespace AccessControl.ViewModels.Requests;

public class BarcodeScanRequested : ScanRequestedBase, IRequest<ScanResult>
{
    public BarcodeScanRequested(string barcode, ScanConfiguration scanConfiguration)
        : base(scanConfiguration)
    {
        Barcode = barcode ?? throw new ArgumentNullException(nameof(barcode));
    }

    public string Barcode { get; }
}
