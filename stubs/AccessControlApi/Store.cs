// Stand-in for the Access Control API server: the in-memory store behind its routes, loaded from
// a seed file. Every change takes the next sync id, so a device can ask for what changed since
// the sync id it last saw.
using System.Text.Json;
using DorvoTia.ApiClient.AccessControl;

namespace AccessControlApi;

public class Seed
{
    public VersionInfo AndroidVersion { get; set; } = new() { MinimumVersion = "0.0", Url = "" };
    public VersionInfo IosVersion { get; set; } = new() { MinimumVersion = "0.0", Url = "" };
    public bool AreaConfigurationEnabled { get; set; }
    public List<PartnerSiteDto> PartnerSites { get; set; } = [];
    public List<PromoterDto> Promoters { get; set; } = [];
    public List<SeedEvent> Events { get; set; } = [];
    public List<SeedAreaConfiguration> AreaConfigurations { get; set; } = [];
    public List<SeedDeviceConfiguration> DeviceConfigurations { get; set; } = [];

    public static Seed Load(string path) => JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Store.Json)!;
}

public class SeedEvent
{
    public EventInfoResponseDto Info { get; set; } = new();
    public List<TicketTypeDto> TicketTypes { get; set; } = [];
    public List<OrderDto> Orders { get; set; } = [];
    public List<BarcodeWithScanStatsDto> Barcodes { get; set; } = [];
    public List<BarcodeWithScanStatsDto> ExternalBarcodes { get; set; } = [];
    public List<BarcodeResetOptionDto> ResetOptions { get; set; } = [];
    public List<ScanDto> Scans { get; set; } = [];
}

public class SeedAreaConfiguration
{
    public AreaConfigurationDto Configuration { get; set; } = new();
    public List<AreaDto> Areas { get; set; } = [];
}

public class SeedDeviceConfiguration
{
    public Guid Id { get; set; }
    public DevicePushConfigurationDto Configuration { get; set; } = new();
}

public class Store
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    private readonly object _lock = new();
    private readonly Seed _seed;
    private readonly Dictionary<object, long> _changedAt = new(ReferenceEqualityComparer.Instance);
    private readonly Dictionary<long, DeviceDto> _devices = new();
    private readonly Dictionary<string, long> _deviceIdentifiers = new();
    private readonly List<(DateTimeOffset At, bool Authenticated, CreateLogsRequestDto Logs)> _logs = new();
    private long _syncId;
    private long _nextScanId;

    public Store(Seed seed)
    {
        _seed = seed;
        _nextScanId = seed.Events.SelectMany(e => e.Scans).Select(s => s.Id ?? 0).DefaultIfEmpty().Max() + 1;
        foreach (var scan in seed.Events.SelectMany(e => e.Scans))
        {
            scan.Id ??= _nextScanId++;
        }
    }

    public long CurrentSyncId { get { lock (_lock) return _syncId; } }

    public Seed Seed => _seed;

    public IReadOnlyList<(DateTimeOffset At, bool Authenticated, CreateLogsRequestDto Logs)> Logs { get { lock (_lock) return _logs.ToList(); } }

    public IReadOnlyCollection<DeviceDto> Devices { get { lock (_lock) return _devices.Values.ToList(); } }

    public SeedEvent? Event(int code) => _seed.Events.FirstOrDefault(e => e.Info.Code == code);

    /// <summary>Runs a change to the data under the store's lock, marking the changed items with a new sync id.</summary>
    public void Change(Action change, params object[] changed)
    {
        lock (_lock)
        {
            change();
            _syncId++;
            foreach (var item in changed)
            {
                _changedAt[item] = _syncId;
            }
        }
    }

    public T Read<T>(Func<T> read)
    {
        lock (_lock)
        {
            return read();
        }
    }

    public void AddLog(CreateLogsRequestDto logs, bool authenticated)
    {
        lock (_lock)
        {
            _logs.Add((DateTimeOffset.UtcNow, authenticated, logs));
        }
    }

    public static (int Total, List<T> Page) Paged<T>(IEnumerable<T> items, int? offset, int? limit)
    {
        var list = items.ToList();
        return (list.Count, list.Skip(offset ?? 0).Take(limit ?? int.MaxValue).ToList());
    }

    public IEnumerable<EventInfoResponseDto> SearchEvents(int? partnerSiteId, int? promoterCode, DateTime? startDate, DateTime? endDate, string? searchTerm) =>
        _seed.Events.Select(e => e.Info).Where(e =>
            (partnerSiteId is null or 0 || e.PartnerSiteId == partnerSiteId)
            && (promoterCode is null or 0 || e.PromoterCode == promoterCode)
            && (startDate is null || e.ShowDate?.Date >= startDate.Value.Date)
            && (endDate is null || e.ShowDate?.Date <= endDate.Value.Date)
            && Matches(searchTerm, e.Name, e.VenueName, e.VenueTown, e.PromoterName, e.Code?.ToString()))
        .OrderBy(e => e.ShowDate);

    public IEnumerable<PromoterDto> SearchPromoters(int? partnerSiteId, string? searchTerm) =>
        _seed.Promoters.Where(p => (partnerSiteId is null or 0 || p.PartnerSiteId == partnerSiteId) && Matches(searchTerm, p.Name, p.Code?.ToString()))
            .OrderBy(p => p.Name);

    public IEnumerable<AreaConfigurationDto> SearchAreaConfigurations(int? partnerSiteId, int? promoterCode, string? searchTerm) =>
        _seed.AreaConfigurations.Select(a => a.Configuration).Where(a =>
            (promoterCode is null or 0 || (a.Shows ?? []).Any(s => s.PromoterCode == promoterCode))
            && (partnerSiteId is null or 0 || (a.Shows ?? []).Any(s => s.PartnerSiteId == partnerSiteId))
            && Matches(searchTerm, a.Name))
        .OrderBy(a => a.Name);

    public SeedAreaConfiguration? AreaConfiguration(long id) => _seed.AreaConfigurations.FirstOrDefault(a => a.Configuration.Id == id);

    /// <summary>Scans of an event, those in the area configuration's areas only when one is given.</summary>
    public IEnumerable<ScanDto> EventScans(int code, int? areaConfigurationId)
    {
        var areaIds = areaConfigurationId is null ? null : AreaConfiguration(areaConfigurationId.Value)?.Areas.Select(a => a.Id).ToHashSet();
        return (Event(code)?.Scans ?? []).Where(s => areaIds is null || (s.AreaId.HasValue && areaIds.Contains(s.AreaId.Value))).OrderBy(s => s.Id);
    }

    public DeviceRegisteredDto Register(DeviceRegisterDto request, int userId)
    {
        lock (_lock)
        {
            if (!_deviceIdentifiers.TryGetValue(request.DeviceIdentifier ?? "", out var id))
            {
                id = _devices.Count + 1;
                _deviceIdentifiers[request.DeviceIdentifier ?? ""] = id;
                _devices[id] = new DeviceDto { Id = id, Name = "", DorvoTiaDeviceNo = $"D{id:0000}" };
            }

            var device = _devices[id];
            device.UserId = userId;
            return new DeviceRegisteredDto { Id = id, Name = device.Name, DorvotiaDeviceNumber = device.DorvoTiaDeviceNo };
        }
    }

    public DeviceDto? Device(long id) { lock (_lock) return _devices.GetValueOrDefault(id); }

    /// <summary>
    /// Stores the device's scans under a new sync id, then answers every change after the sync id
    /// the device gives, for its shows (or its area configuration's shows).
    /// </summary>
    public SyncScansResponseDto Sync(SyncScansRequestDto request)
    {
        lock (_lock)
        {
            var areaConfiguration = request.AreaConfiguration?.Id is long areaConfigurationId ? AreaConfiguration(areaConfigurationId) : null;
            var showCodes = (request.ShowCodes ?? []).Concat((areaConfiguration?.Configuration.Shows ?? []).Select(s => s.Code ?? 0)).ToHashSet();
            var events = _seed.Events.Where(e => e.Info.Code is int code && showCodes.Contains(code)).ToList();

            var sent = request.Scans ?? [];
            if (sent.Count > 0)
            {
                _syncId++;
                foreach (var scan in sent)
                {
                    var dto = new ScanDto
                    {
                        Id = _nextScanId++, Barcode = scan.Barcode, ShowCode = scan.ShowCode, AreaId = scan.AreaId, EntranceId = scan.EntranceId,
                        DeviceId = request.DeviceId, DeviceDisplay = _devices.GetValueOrDefault(request.DeviceId ?? 0)?.Name ?? "",
                        RecordedDate = scan.RecordedDate, ScanResultType = scan.ScanResultType, ScanType = scan.ScanType, UserId = scan.UserId,
                    };
                    (Event(scan.ShowCode ?? 0) ?? events.FirstOrDefault())?.Scans.Add(dto);
                    _changedAt[dto] = _syncId;
                }
            }

            var since = request.SyncId ?? 0;
            bool Changed(object item) => _changedAt.GetValueOrDefault(item) > since || (since == 0 && !_changedAt.ContainsKey(item));

            var response = new SyncScansResponseDto
            {
                RequestSyncId = request.SyncId,
                MaxSyncId = _syncId,
                SentScansSaved = true,
                Events = events.Select(e => e.Info).Where(Changed).ToList(),
                TicketTypes = events.SelectMany(e => e.TicketTypes).Where(Changed).ToList(),
                Orders = events.SelectMany(e => e.Orders).Where(Changed).ToList(),
                Barcodes = events.SelectMany(e => e.Barcodes.Concat(e.ExternalBarcodes)).Where(Changed).Select(ToBarcode).ToList(),
                Scans = events.SelectMany(e => e.Scans).Where(Changed).ToList(),
            };

            if (areaConfiguration != null && (request.AreaConfiguration!.LastModifiedUnixTimeSeconds ?? 0) < (areaConfiguration.Configuration.LastModifiedUnixTimeSeconds ?? 0))
            {
                response.AreaConfiguration = new SyncAreaConfigurationResponseDto
                {
                    Id = areaConfiguration.Configuration.Id,
                    Name = areaConfiguration.Configuration.Name,
                    LastModifiedUnixTimeSeconds = areaConfiguration.Configuration.LastModifiedUnixTimeSeconds,
                    Areas = areaConfiguration.Areas,
                };
            }

            return response;
        }
    }

    public static BarcodeDto ToBarcode(BarcodeWithScanStatsDto b) => new()
    {
        Barcode = b.Barcode, ShowCode = b.ShowCode, TicketTypeId = b.TicketTypeId, OrderId = b.OrderId, IsHold = b.IsHold, HoldFlag = b.HoldFlag,
        MaxScans = b.MaxScans, IsEnabled = b.IsEnabled, IsValid = b.IsValid, IsSeated = b.IsSeated, Block = b.Block, Row = b.Row, Seat = b.Seat,
        ExternalInformaton = b.ExternalInformaton,
    };

    private static bool Matches(string? searchTerm, params string?[] fields) =>
        string.IsNullOrWhiteSpace(searchTerm) || fields.Any(f => f?.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase) == true);
}
