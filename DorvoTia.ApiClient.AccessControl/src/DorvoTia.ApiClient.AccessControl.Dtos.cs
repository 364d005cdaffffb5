namespace DorvoTia.ApiClient.AccessControl
{
	using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VersionInfo 
    {
        [System.Text.Json.Serialization.JsonPropertyName("minimumVersion")]
        public string MinimumVersion { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("url")]
        public string Url { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AreaConfigurationSearchResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<AreaConfigurationDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AreaConfigurationDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModifiedUnixTimeSeconds")]
        public long? LastModifiedUnixTimeSeconds { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("areaIds")]
        public System.Collections.Generic.ICollection<long> AreaIds { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("shows")]
        public System.Collections.Generic.ICollection<EventInfoResponseDto> Shows { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AreaDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dateClosed")]
        public System.DateTime? DateClosed { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("entrances")]
        public System.Collections.Generic.ICollection<EntranceDto> Entrances { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EntranceDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("restrictions")]
        public System.Collections.Generic.ICollection<EntranceRestrictionDto> Restrictions { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EntranceRestrictionDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("priceType")]
        public string PriceType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class BarcodeDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketTypeId")]
        public string TicketTypeId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("orderId")]
        public int? OrderId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isHold")]
        public bool? IsHold { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("holdFlag")]
        public string HoldFlag { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("maxScans")]
        public int? MaxScans { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isEnabled")]
        public bool? IsEnabled { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isValid")]
        public bool? IsValid { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isSeated")]
        public bool? IsSeated { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("block")]
        public string Block { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("row")]
        public string Row { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("seat")]
        public string Seat { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("externalInformaton")]
        public ExternalBarcodeInformationDto ExternalInformaton { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class BarcodeWithScanStatsDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketTypeId")]
        public string TicketTypeId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("orderId")]
        public int? OrderId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isHold")]
        public bool? IsHold { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("holdFlag")]
        public string HoldFlag { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("maxScans")]
        public int? MaxScans { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isEnabled")]
        public bool? IsEnabled { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isValid")]
        public bool? IsValid { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isSeated")]
        public bool? IsSeated { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("block")]
        public string Block { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("row")]
        public string Row { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("seat")]
        public string Seat { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("externalInformaton")]
        public ExternalBarcodeInformationDto ExternalInformaton { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("passInCount")]
        public int? PassInCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("passOutCount")]
        public int? PassOutCount { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class BarcodeWithScanStatsDtoPagedResponseWithCountDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<BarcodeWithScanStatsDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class BarcodeResetOptionDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("barcode")]
        public string Barcode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetFrom")]
        public System.DateTime ResetFrom { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetTo")]
        public System.DateTime? ResetTo { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customFrequency")]
        public int? CustomFrequency { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetValue")]
        public int ResetValue { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetUpdateType")]
        public ResetUpdateType ResetUpdateType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetFrequency")]
        public ResetFrequency ResetFrequency { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("resetMode")]
        public ResetMode ResetMode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ExternalBarcodeInformationDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("externalBarcodeId")]
        public long ExternalBarcodeId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isDeleted")]
        public bool? IsDeleted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public string Source { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("firstName")]
        public string FirstName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastName")]
        public string LastName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("postCode")]
        public string PostCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketType")]
        public string TicketType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CreateLogsRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("deviceIdentifier")]
        public string DeviceIdentifier { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("logs")]
        public System.Collections.Generic.ICollection<string> Logs { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeviceDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dorvoTiaDeviceNo")]
        public string DorvoTiaDeviceNo { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("userId")]
        public int UserId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DevicePushConfigurationDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("deviceSettings")]
        public DevicePushSettingDto DeviceSettings { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("areaConfigurationId")]
        public long? AreaConfigurationId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("shows")]
        public System.Collections.Generic.ICollection<ShowPushSettingDto> Shows { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DevicePushSettingDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("deviceName")]
        public string DeviceName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("syncFrequency")]
        public int? SyncFrequency { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeviceRegisterDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("deviceType")]
        public DevicePlatformType DeviceType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceIdentifier")]
        public string DeviceIdentifier { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("softwareVersion")]
        public string SoftwareVersion { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeviceRegisteredDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dorvotiaDeviceNumber")]
        public string DorvotiaDeviceNumber { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UpdateDeviceRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("deviceName")]
        public string DeviceName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dorvoTiaDeviceNo")]
        public string DorvoTiaDeviceNo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UpdateDeviceResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deviceName")]
        public string DeviceName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("dorvoTiaDeviceNo")]
        public string DorvoTiaDeviceNo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventBarcodeCountsDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("seeBarcodes")]
        public int? SeeBarcodes { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("externalBarcodes")]
        public int? ExternalBarcodes { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventBarcodesResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<BarcodeWithScanStatsDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventConfigurationDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("events")]
        public System.Collections.Generic.ICollection<EventInfoResponseDto> Events { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ticketTypes")]
        public System.Collections.Generic.ICollection<TicketTypeDto> TicketTypes { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventConfigurationRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("showCodes")]
        public System.Collections.Generic.ICollection<long> ShowCodes { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventInfoResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public int Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public int? Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showDate")]
        public System.DateTime? ShowDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showTime")]
        public System.DateTime? ShowTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("endDate")]
        public System.DateTime? EndDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("doorsOpen")]
        public string DoorsOpen { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("currency")]
        public string Currency { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("promoterName")]
        public string PromoterName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("venueName")]
        public string VenueName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("venueTown")]
        public string VenueTown { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("venueNumber")]
        public int? VenueNumber { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("passOutEnabled")]
        public bool? PassOutEnabled { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("venueTimeZone")]
        public string VenueTimeZone { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("partnerSiteId")]
        public int? PartnerSiteId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("promoterCode")]
        public int? PromoterCode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventOrdersResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<OrderDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventScansResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<ScanDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EventSearchResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("limit")]
        public int? Limit { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("offset")]
        public int? Offset { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("totalCount")]
        public int? TotalCount { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("items")]
        public System.Collections.Generic.ICollection<EventInfoResponseDto> Items { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class OrderDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public int? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customerTitle")]
        public string CustomerTitle { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customerFirstName")]
        public string CustomerFirstName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customerLastName")]
        public string CustomerLastName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customerPostCode")]
        public string CustomerPostCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("orderDate")]
        public System.DateTime? OrderDate { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("orderAmount")]
        public double? OrderAmount { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PartnerSitesResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("partnerSites")]
        public System.Collections.Generic.ICollection<PartnerSiteDto> PartnerSites { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PartnerSiteDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public int? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PromoterDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public int? Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("partnerSiteId")]
        public int? PartnerSiteId { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SyncAreaConfigurationRequestDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModifiedUnixTimeSeconds")]
        public long? LastModifiedUnixTimeSeconds { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SyncAreaConfigurationResponseDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModifiedUnixTimeSeconds")]
        public long? LastModifiedUnixTimeSeconds { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("areas")]
        public System.Collections.Generic.ICollection<AreaDto> Areas { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.1.0.0 (NJsonSchema v11.0.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TicketTypeDto 
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public string Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("showCode")]
        public int? ShowCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isDeleted")]
        public bool? IsDeleted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("narrative")]
        public string Narrative { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public string Source { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("faceValue")]
        public string FaceValue { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isImported")]
        public bool? IsImported { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("passOutEnabled")]
        public bool? PassOutEnabled { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("reentryEnabled")]
        public bool? ReentryEnabled { get; set; }
    }

    public enum ResetUpdateType
    {
        INCREMENT_BY = 0,
        DECREMENT_BY = 1,
        SET_TO = 2,
    }

    public enum ResetFrequency
    {
        DAILY = 0,
        WEEKLY = 1,
        CUSTOM = 2,
    }

    public enum ResetMode
    {
        ONCE = 0,
        INTERVAL = 1,
    }

    public enum DevicePlatformType
    {
        Android = 0,
        iOS = 1,
    }
}
