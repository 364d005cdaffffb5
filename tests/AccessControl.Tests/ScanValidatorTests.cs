/*
 * Seeds a database where code "111" belongs to two events. In event 7 its ticket type A allows
 * pass-out and re-entry with a limit of 1 scan. In event 8 its ticket type B has a limit of 2 and
 * an increment-by-3 reset option that began an hour ago. Code "333" is disabled. The validator
 * only judges a scan, so tests call Record to store accepted scans and then validate again. xUnit
 * builds a new instance for each test, so each test gets a freshly seeded database that Dispose
 * releases.
 */
using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Services;
using Microsoft.EntityFrameworkCore;

namespace AccessControl.Tests;

/// <summary>
/// The scan rules the scanning job rests on: ScanValidator over the local database, through the
/// state provider the core services register.
/// </summary>
public class ScanValidatorTests : IDisposable
{
    private readonly TestDatabase _db = new();
    private readonly IScanValidator _validator;

    public ScanValidatorTests()
    {
        using var db = _db.NewContext();
        db.Events.AddRange(
            new Event { Id = 7, Name = "Show", Currency = "GBP", PassOutEnabled = true },
            new Event { Id = 8, Name = "Other show", Currency = "GBP" });
        db.TicketTypes.AddRange(
            new TicketType { Id = "A", EventId = 7, Narrative = "Adult", PassOutEnabled = true, ReentryEnabled = true },
            new TicketType { Id = "B", EventId = 8, Narrative = "Child" });
        db.Barcodes.AddRange(
            new Barcode { Id = 1, Code = "111", EventId = 7, TicketTypeId = "A", MaxScans = 1, IsEnabled = true, IsValid = true },
            new Barcode
            {
                Id = 2, Code = "111", EventId = 8, TicketTypeId = "B", MaxScans = 2, IsEnabled = true, IsValid = true,
                BarcodeResetOptions = new BarcodeResetOptions { From = DateTime.Now.AddHours(-1), IncrementAmount = 3, IncrementType = IncrementType.INCREMENT_BY, ResetType = ResetType.ONCE },
            },
            new Barcode { Id = 3, Code = "333", EventId = 7, TicketTypeId = "A", IsEnabled = false, IsValid = true });
        db.SaveChanges();
        // The validator is resolved only after the seed rows are saved.
        _validator = _db.Get<IScanValidator>();
    }

    public void Dispose() => _db.Dispose();

    private Task<ScanValidationResult> Validate(ScanType type, string code = "111", long eventId = 7, long? areaId = null, long? entranceId = null)
        => _validator.ValidateAsync(type, code, eventId, areaId, entranceId);

    /// <summary>
    /// Each scan is stored as a success five minutes in the past through its own context, so the
    /// validator's next query sees it.
    /// </summary>
    private void Record(ScanType type, string code = "111", long eventId = 7)
    {
        using var db = _db.NewContext();
        db.Scans.Add(new Scan { BarcodeMatched = code, EventId = eventId, DeviceDisplay = "d", RecordedDate = DateTime.UtcNow.AddMinutes(-5), ScanType = type.Name, ScanResultType = ScanResultType.Success.Name });
        db.SaveChanges();
    }

    [Fact]
    public async Task UnknownAndCancelledCodesAreRefusedFirst()
    {
        Assert.Equal(ScanResultType.UnknownBarcode, (await Validate(ScanType.PassIn, "999")).ResultType);
        // Code "333" exists but has IsEnabled false, and it is reported as cancelled.
        Assert.Equal(ScanResultType.Cancelled, (await Validate(ScanType.PassIn, "333")).ResultType);
    }

    [Fact]
    public async Task ScanLimitCountsPassInsAndReentryAllowsAnotherAfterPassOut()
    {
        var first = await Validate(ScanType.PassIn);
        Assert.Equal(ScanResultType.Success, first.ResultType);
        // The attendance includes the pass-in being validated: 0 recorded scans plus this one
        // gives 1.
        Assert.Equal(1, first.ScanState.CurrentAttendance);
        Record(ScanType.PassIn);

        var second = await Validate(ScanType.PassIn);
        // After one recorded pass-in, the limit of 1 is reached, and the attendance stays at 1.
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, second.ResultType);
        Assert.Equal(1, second.ScanState.CurrentAttendance);

        Record(ScanType.PassOut);
        // After a pass-out, re-entry on ticket type A lets the same barcode in again within its
        // limit.
        Assert.Equal(ScanResultType.Success, (await Validate(ScanType.PassIn)).ResultType);

        // Without re-entry every successful pass-in counts against the limit.
        using (var db = _db.NewContext())
        {
            // ExecuteUpdateAsync writes straight to the table, so the next validation reads
            // ReentryEnabled as false.
            await db.TicketTypes.Where(t => t.Id == "A").ExecuteUpdateAsync(s => s.SetProperty(t => t.ReentryEnabled, false));
        }
        // The one recorded pass-in now counts against the limit of 1 despite the later pass-out.
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, (await Validate(ScanType.PassIn)).ResultType);
    }

    [Fact]
    public async Task PassOutNeedsTheEventToAllowItAndSomeoneInside()
    {
        // With no pass-in recorded, nobody is inside to pass out.
        Assert.Equal(ScanResultType.AlreadyPassedOut, (await Validate(ScanType.PassOut)).ResultType);
        Record(ScanType.PassIn);
        Assert.Equal(ScanResultType.Success, (await Validate(ScanType.PassOut)).ResultType);
        // Event 8 never enabled pass-out; the result is CannotPassout rather than AlreadyPassedOut
        // even though nobody passed in there, so this check comes first.
        Assert.Equal(ScanResultType.CannotPassout, (await Validate(ScanType.PassOut, eventId: 8)).ResultType);
    }

    [Fact]
    public async Task ACodeInTwoEventsTakesItsOwnEventsLimitAndResetOption()
    {
        Record(ScanType.PassIn);
        Record(ScanType.PassIn, eventId: 8);

        var inEvent8 = await Validate(ScanType.PassIn, eventId: 8);
        Assert.Equal(ScanResultType.Success, inEvent8.ResultType);
        // The base limit of 2 plus the increment of 3 gives 5 allowed scans, and the single
        // pass-in recorded in event 8 is below that.
        Assert.Equal((2, 5), (inEvent8.ScanState.BaseMaxScans, inEvent8.ScanState.MaximumScansAllowed));
        Assert.NotNull(inEvent8.ScanState.ResetOptionApplied);

        var inEvent7 = await Validate(ScanType.PassIn);
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, inEvent7.ResultType);
        // Event 7 keeps its own limit of 1 with no reset option, so its one recorded pass-in
        // already reaches it.
        Assert.Equal(1, inEvent7.ScanState.MaximumScansAllowed);
        Assert.Null(inEvent7.ScanState.ResetOptionApplied);
    }

    [Fact]
    public async Task TicketTypesAllowedPerEventAndPerEntrance()
    {
        using (var db = _db.NewContext())
        {
            // The device may admit only ticket type B for event 7, so barcode 1 with type A is
            // refused.
            db.UserEventConfigurations.Add(new UserEventConfiguration { EventId = 7, TicketTypeIds = ["B"] });
            db.AreaConfigurations.Add(new Data.Model.AreaConfiguration
            {
                Id = 1, Name = "Venue",
                Areas = [new Area { Id = 3, Name = "Hall", Entrances = [new Entrance { Id = 4, Name = "North", Restrictions = [new EntranceRestriction { Id = 1, EventId = 7, TicketTypeId = "A" }] }] }],
            });
            db.SaveChanges();
        }

        Assert.Equal(ScanResultType.DeviceDisallowedPriceType, (await Validate(ScanType.PassIn)).ResultType);
        // At entrance 4, the restriction allowing type A for event 7 admits the scan despite the
        // device setting.
        Assert.Equal(ScanResultType.Success, (await Validate(ScanType.PassIn, areaId: 3, entranceId: 4)).ResultType);
        // Entrance 5 has no restriction allowing type A, so the area refuses it.
        Assert.Equal(ScanResultType.AreaDisallowedPriceType, (await Validate(ScanType.PassIn, areaId: 3, entranceId: 5)).ResultType);
    }
}
