/*
 * A MediatR request to scan a batch of barcodes for an event in PassIn or PassOut mode. The
 * barcodes are copied into a list and a null sequence is rejected. The mode is checked after the
 * base class has resolved it.
 */
using AccessControl.ViewModels.Models;
using JetBrains.Annotations;
using MediatR;
using DorvoTia.Scanning.Models;

namespace AccessControl.ViewModels.Requests;

public class MultipleBarcodeScanRequested : ScanRequestedBase, IRequest<FluentResults.Result>
{
    public MultipleBarcodeScanRequested([NotNull] IEnumerable<string> barcodes,
        long? eventId,
        ScanConfiguration scanConfiguration,
        ScanMode scanMode = null) : base(scanConfiguration, scanMode)
    {
        var list = barcodes?.ToList();
        if (list == null) throw new ArgumentNullException(nameof(barcodes));

        Barcodes = list;
        EventId = eventId;

        // This checks the resolved mode. A null argument therefore takes the configuration's mode,
        // which must itself be PassIn or PassOut.
        if (ScanMode != ScanMode.PassIn && ScanMode != ScanMode.PassOut)
            throw new ArgumentOutOfRangeException(nameof(scanMode), "Unsupported scan mode");
    }

    public IReadOnlyList<string> Barcodes { get; }
    public long? EventId { get; }

    /// <summary>
    /// The request is invalid without an event id, even if the configuration is valid.
    /// </summary>
    public override bool IsValid => EventId.HasValue && base.IsValid;
}
