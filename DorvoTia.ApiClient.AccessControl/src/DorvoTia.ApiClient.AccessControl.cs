namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PromoterSearchReponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<PromoterDto> Items { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ScanDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("areaId")]
        public long? AreaId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceDisplay")]
        public string DeviceDisplay { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        public long? DeviceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("entranceId")]
        public long? EntranceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("recordedDate")]
        public System.DateTime? RecordedDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scanResultType")]
        public string ScanResultType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scanType")]
        public string ScanType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("userId")]
        public long? UserId { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ShowPushSettingDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showName")]
        public string ShowName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("start")]
        public System.DateTime? Start { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketTypes")]
        public System.Collections.Generic.ICollection<string> TicketTypes { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SyncScanRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("areaId")]
        public long? AreaId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("entranceId")]
        public long? EntranceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("recordedDate")]
        public System.DateTime? RecordedDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scanResultType")]
        public string ScanResultType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scanType")]
        public string ScanType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("userId")]
        public long? UserId { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SyncScansRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("areaConfiguration")]
        public SyncAreaConfigurationRequestDto AreaConfiguration { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        public long? DeviceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scans")]
        public System.Collections.Generic.ICollection<SyncScanRequestDto> Scans { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCodes")]
        public System.Collections.Generic.ICollection<int> ShowCodes { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("syncId")]
        public long? SyncId { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SyncScansResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("areaConfiguration")]
        public SyncAreaConfigurationResponseDto AreaConfiguration { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("barcodes")]
        public System.Collections.Generic.ICollection<BarcodeDto> Barcodes { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("events")]
        public System.Collections.Generic.ICollection<EventInfoResponseDto> Events { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("maxSyncId")]
        public long? MaxSyncId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("orders")]
        public System.Collections.Generic.ICollection<OrderDto> Orders { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("requestSyncId")]
        public long? RequestSyncId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("scans")]
        public System.Collections.Generic.ICollection<ScanDto> Scans { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("sentScansSaved")]
        public bool? SentScansSaved { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketTypes")]
        public System.Collections.Generic.ICollection<TicketTypeDto> TicketTypes { get; set; }
    }
}

namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IAccessControlApiClient
    {
        System.Threading.Tasks.Task<VersionInfo> GetAndroidVersionAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<VersionInfo> GetIosVersionAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> IsAreaConfigurationEnabledAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<AreaConfigurationSearchResponseDto> GetAreaConfigurationsAsync(int? partnerSiteId = null, int? promoterCode = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<AreaConfigurationDto> GetAreaConfigurationAsync(long id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AreaDto>> GetAreaConfigurationAreasAsync(long id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DevicePushConfigurationDto> GetDeviceConfigurationAsync(System.Guid id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DeviceDto> GetDeviceAsync(long id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<UpdateDeviceResponseDto> UpdateDeviceAsync(long id, UpdateDeviceRequestDto body = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task UnregisterUserAsync(long id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<DeviceRegisteredDto> RegisterUserAsync(DeviceRegisterDto body = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventSearchResponseDto> SearchEventsAsync(int? partnerSiteId = null, int? promoterCode = null, System.DateTime? startDate = null, System.DateTime? endDate = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventInfoResponseDto> GetEventByIdAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TicketTypeDto>> GetEventTicketTypesAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<int> GetEventOrderCountAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventOrdersResponseDto> GetEventOrdersAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventBarcodeCountsDto> GetBarcodesCountAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventBarcodesResponseDto> GetSeeBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventBarcodesResponseDto> GetExternalBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<BarcodeWithScanStatsDtoPagedResponseWithCountDto> GetEventBarcodesAsync(int id, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<int> GetEventScanCountAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventScansResponseDto> GetEventScansAsync(int id, int? offset = null, int? limit = null, int? areaConfigurationId = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ScanDto>> UnknownBarcodeScansAsync(System.Collections.Generic.IEnumerable<int> showCodes = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<BarcodeResetOptionDto>> GetEventBarcodeResetOptionsAsync(int id, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<EventConfigurationDto> GetEventConfigurationsAsync(EventConfigurationRequestDto body = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task LogUnauthenticatedAsync(CreateLogsRequestDto body = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task LogAsync(CreateLogsRequestDto body = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<PartnerSitesResponseDto> GetPartnerSitesAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<PromoterSearchReponseDto> SearchPromotersAsync(int? partnerSiteId = null, string searchTerm = null, int? offset = null, int? limit = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<string> StatusAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<long> GetCurrentSyncIdAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<SyncScansResponseDto> SyncScansAsync(SyncScansRequestDto body = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
