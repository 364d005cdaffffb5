/*
 * Holds the event id and scanned barcode handed over when a barcode scan history view is set up.
 * Both values are set once in the constructor and are read-only afterwards, so the arguments
 * cannot change after creation.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.ViewModels.Abstractions;
using AccessControl.ViewModels.Collections;
using AccessControl.ViewModels.Collections.Sources;
using AccessControl.ViewModels.Extensions;
using AccessControl.ViewModels.Infrastructure;
using AccessControl.ViewModels.Notifications.Scanning;
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace AccessControl.ViewModels.Scan;

public class BarcodeScanHistoryInitArgs
{
    public BarcodeScanHistoryInitArgs(long eventId, string barcode, int? areaId)
    {
        EventId = eventId;
        Barcode = barcode;
    }

    public long EventId { get; }
    public string Barcode { get; }
}
