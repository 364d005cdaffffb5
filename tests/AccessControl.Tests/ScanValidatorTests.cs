using AccessControl.Data.Model;
using DorvoTia.Scanning.Models;
using DorvoTia.Scanning.Models.Abstractions;
using DorvoTia.Scanning.Services;

namespace AccessControl.Tests;

/// <summary>
/// The scan rules the scanning job rests on: ScanValidator over one event's local data.
/// </summary>
public class ScanValidatorTests
{
    /// <summary>Answers the validator's questions from in-memory entities.</summary>
    private sealed class StateProvider : IScanningStateProvider
    {
        public Event Event = new() { Id = 7, Name = "Show", PassOutEnabled = true };
        public TicketType TicketType = new() { Id = "A", EventId = 7, PassOutEnabled = true, ReentryEnabled = true };
        public Barcode Barcode = new() { Id = 1, Code = "111", EventId = 7, TicketTypeId = "A", MaxScans = 1, IsEnabled = true, IsValid = true };
        public BarcodeResetOptions? ResetOption;
        public List<string>? AllowedTicketTypes;
        public List<Scan> Scans = new();

        public Task<IBarcode?> GetBarcodeAsync(string barcode, long eventId, CancellationToken ct = default) =>
            Task.FromResult<IBarcode?>(Barcode.Code == barcode && Barcode.EventId == eventId ? Barcode : null);
        public Task<IResetOption?> GetBarcodeResetOptionAsync(string barcode, long eventId, CancellationToken ct = default) => Task.FromResult<IResetOption?>(ResetOption);
        public Task<IEnumerable<string>?> GetAllowedTicketTypesAsync(long eventId, long? areaId, long? entranceId, CancellationToken ct = default) => Task.FromResult<IEnumerable<string>?>(AllowedTicketTypes);
        public Task<IEnumerable<IScan>?> GetScansAsync(string barcode, long eventId, long? areaId, CancellationToken ct = default) => Task.FromResult<IEnumerable<IScan>?>(Scans);
        public Task<IEvent?> GetEventAsync(long eventId, CancellationToken ct = default) => Task.FromResult<IEvent?>(Event);
        public Task<ITicketType?> GetTicketTypeAsync(string id, CancellationToken ct = default) => Task.FromResult<ITicketType?>(TicketType);

        public void Record(ScanType type) => Scans.Add(new Scan { BarcodeMatched = Barcode.Code, ScanType = type.Name, ScanResultType = ScanResultType.Success.Name });
    }

    [Fact]
    public async Task UnknownAndCancelledCodesAreRefusedFirst()
    {
        var state = new StateProvider();
        var validator = new ScanValidator(state);

        Assert.Equal(ScanResultType.UnknownBarcode, (await validator.ValidateAsync(ScanType.PassIn, "999", 7, null, null)).ResultType);
        state.Barcode.IsValid = false;
        Assert.Equal(ScanResultType.Cancelled, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null)).ResultType);
    }

    [Fact]
    public async Task ScanLimitCountsPassInsAndReentryAllowsAnotherAfterPassOut()
    {
        var state = new StateProvider();
        var validator = new ScanValidator(state);

        var first = await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null);
        Assert.Equal(ScanResultType.Success, first.ResultType);
        Assert.Equal(1, first.ScanState.CurrentAttendance);
        state.Record(ScanType.PassIn);

        var second = await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null);
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, second.ResultType);
        Assert.Equal(1, second.ScanState.CurrentAttendance);

        state.Record(ScanType.PassOut);
        Assert.Equal(ScanResultType.Success, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null)).ResultType);

        // Without re-entry every successful pass-in counts against the limit.
        state.TicketType.ReentryEnabled = false;
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null)).ResultType);
    }

    [Fact]
    public async Task PassOutNeedsTheEventToAllowItAndSomeoneInside()
    {
        var state = new StateProvider();
        var validator = new ScanValidator(state);

        Assert.Equal(ScanResultType.AlreadyPassedOut, (await validator.ValidateAsync(ScanType.PassOut, "111", 7, null, null)).ResultType);
        state.Record(ScanType.PassIn);
        Assert.Equal(ScanResultType.Success, (await validator.ValidateAsync(ScanType.PassOut, "111", 7, null, null)).ResultType);

        state.Event.PassOutEnabled = false;
        Assert.Equal(ScanResultType.CannotPassout, (await validator.ValidateAsync(ScanType.PassOut, "111", 7, null, null)).ResultType);
    }

    [Fact]
    public async Task ResetOptionRaisesTheLimitWithinItsWindowOnly()
    {
        var state = new StateProvider();
        var validator = new ScanValidator(state);
        state.Record(ScanType.PassIn);
        state.TicketType.ReentryEnabled = false;
        state.ResetOption = new BarcodeResetOptions
        {
            From = DateTime.Now.AddHours(-1), IncrementAmount = 2,
            IncrementType = IncrementType.INCREMENT_BY, FrequencyType = FrequencyType.DAILY, ResetType = ResetType.ONCE,
        };

        var result = await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null);
        Assert.Equal(ScanResultType.Success, result.ResultType);
        Assert.Equal(3, result.ScanState.MaximumScansAllowed);
        Assert.Equal(1, result.ScanState.BaseMaxScans);

        state.ResetOption.To = DateTime.Now.AddMinutes(-1);
        Assert.Equal(ScanResultType.BarcodeScanLimitReached, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null)).ResultType);
    }

    [Fact]
    public async Task DisallowedTicketTypeNamesTheAreaOrTheDevice()
    {
        var state = new StateProvider { AllowedTicketTypes = new() { "B" } };
        var validator = new ScanValidator(state);

        Assert.Equal(ScanResultType.DeviceDisallowedPriceType, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, null, null)).ResultType);
        Assert.Equal(ScanResultType.AreaDisallowedPriceType, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, 3, 4)).ResultType);
        state.AllowedTicketTypes.Add("A");
        Assert.Equal(ScanResultType.Success, (await validator.ValidateAsync(ScanType.PassIn, "111", 7, 3, 4)).ResultType);
    }
}
