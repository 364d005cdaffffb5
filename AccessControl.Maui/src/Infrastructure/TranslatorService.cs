/*
 * Resolves translated texts for view models by section and key. GetTranslation first picks a
 * string localizer by section name through GetLocalizerForResource, then looks the key up in it,
 * and when a parameter is given it formats that parameter into the text. The constructor receives
 * twenty-three localizers, one per resource class, and keeps them in read-only fields that never
 * change after construction. A null localizer fails at construction and an unknown section fails
 * before any lookup, so every lookup that runs uses a non-null localizer. The three aliased names
 * bind to the MyDevice resource classes.
 */
using AccessControl.Resources;
using AccessControl.Resources.DownloadItemSelection;
using AccessControl.Resources.EventManagement;
using AccessControl.Resources.MyDevice;
using AccessControl.Resources.Report;
using AccessControl.Resources.Scanning;
using AccessControl.Resources.Update;
using Microsoft.Extensions.Localization;
using BatteryPowerSource = AccessControl.Resources.MyDevice.BatteryPowerSource;
using BatteryState = AccessControl.Resources.MyDevice.BatteryState;
using EnergySaverStatus = AccessControl.Resources.MyDevice.EnergySaverStatus;
using System;

namespace AccessControl.Maui.Infrastructure;
/// <summary>
/// Maps a resource section name to its string localizer so view models can fetch translated texts
/// by key and section.
/// </summary>
internal class TranslatorService : ITranslatorService
{
	/// <summary>
	/// Each field holds the localizer for one resource class, and its generic argument decides
	/// which resource strings it reads. The switch in GetLocalizerForResource must pair each
	/// section name with the field of the matching type, or lookups would quietly read another
	/// section's strings.
	/// </summary>
	private readonly IStringLocalizer<Shared> _localizerShared;
	private readonly IStringLocalizer<AreaConfigurationSearch> _localizerAreaConfigurationSearch;
	private readonly IStringLocalizer<EventSearch> _localizerEventSearch;
	private readonly IStringLocalizer<DownloadItemSelectionPage> _localizerDownloadItemSelection;
	private readonly IStringLocalizer<PromoterSelection> _localizerPromoterSelection;
	private readonly IStringLocalizer<ScanningHub> _localizerScanningHub;
	private readonly IStringLocalizer<ScanContext> _localizerScanContext;
	private readonly IStringLocalizer<OrderDetails> _localizerOrderDetails;
	private readonly IStringLocalizer<Report> _localizerReport;
	private readonly IStringLocalizer<EventDashboard> _localizerEventDashboard;
	private readonly IStringLocalizer<AreaSelector> _localizerAreaSelector;
	private readonly IStringLocalizer<EntranceSelector> _localizerEntranceSelector;
	private readonly IStringLocalizer<TicketTypeSelector> _localizerTicketTypeSelector;
	private readonly IStringLocalizer<EventDetails> _localizerEventDetails;
	private readonly IStringLocalizer<MyDevice> _localizerMyDevice;
	private readonly IStringLocalizer<LanguageSelector> _localizerLanguageSelector;
	/// <summary>
	/// The fields from here down to _connectionStatus drop the _localizer prefix but play the same
	/// role as the ones above.
	/// </summary>
	private readonly IStringLocalizer<SystemStatus> _systemStatus;
	private readonly IStringLocalizer<BatteryPowerSource> _batteryPowerSource;
	private readonly IStringLocalizer<BatteryState> _batteryState;
	private readonly IStringLocalizer<BatteryHealth> _batteryHealth;
	private readonly IStringLocalizer<EnergySaverStatus> _energySaverStatus;
	private readonly IStringLocalizer<ConnectionStatus> _connectionStatus;
	private readonly IStringLocalizer<Update> _localizerUpdate;

	/// <summary>
	/// Takes one localizer per resource class. Adding a section means adding a parameter, a field,
	/// an assignment and a switch arm together, because nothing else ties a section name to a
	/// localizer.
	/// </summary>
	public TranslatorService(
		IStringLocalizer<Shared> localizerShared,
		IStringLocalizer<AreaConfigurationSearch> localizerAreaConfigurationSearch,
		IStringLocalizer<EventSearch> localizerEventSearch,
		IStringLocalizer<DownloadItemSelectionPage> localizerDownloadItemSelection,
		IStringLocalizer<PromoterSelection> localizerPromoterSelection,
		IStringLocalizer<ScanningHub> localizerScanningHub,
		IStringLocalizer<ScanContext> localizerScanContext,
		IStringLocalizer<OrderDetails> localizerOrderDetails,
		IStringLocalizer<Report> localizerReport,
		IStringLocalizer<EventDashboard> localizerEventDashboard,
		IStringLocalizer<AreaSelector> localizerAreaSelector,
		IStringLocalizer<EntranceSelector> localizerEntranceSelector,
		IStringLocalizer<TicketTypeSelector> localizerTicketTypeSelector,
		IStringLocalizer<EventDetails> localizerEventDetails,
		IStringLocalizer<MyDevice> localizerMyDevice,
		IStringLocalizer<LanguageSelector> localizerLanguageSelector,
		IStringLocalizer<SystemStatus> systemStatus,
		IStringLocalizer<BatteryPowerSource> batteryPowerSource,
		IStringLocalizer<BatteryState> batteryState,
		IStringLocalizer<BatteryHealth> batteryHealth,
		IStringLocalizer<EnergySaverStatus> energySaverStatus,
		IStringLocalizer<ConnectionStatus> connectionStatus,
		IStringLocalizer<Update> localizerUpdate)
	{
		// Each argument is checked as it is stored. A missing localizer therefore fails here with
		// its own parameter name in ArgumentNullException, not later as a NullReferenceException
		// inside GetTranslation.
		_localizerShared = localizerShared ?? throw new ArgumentNullException(nameof(localizerShared));
		_localizerAreaConfigurationSearch = localizerAreaConfigurationSearch ?? throw new ArgumentNullException(nameof(localizerAreaConfigurationSearch));
		_localizerEventSearch = localizerEventSearch ?? throw new ArgumentNullException(nameof(localizerEventSearch));
		_localizerDownloadItemSelection = localizerDownloadItemSelection ?? throw new ArgumentNullException(nameof(localizerDownloadItemSelection));
		_localizerPromoterSelection = localizerPromoterSelection ?? throw new ArgumentNullException(nameof(localizerPromoterSelection));
		_localizerScanningHub = localizerScanningHub ?? throw new ArgumentNullException(nameof(localizerScanningHub));
		_localizerScanContext = localizerScanContext ?? throw new ArgumentNullException(nameof(localizerScanContext));
		_localizerOrderDetails = localizerOrderDetails ?? throw new ArgumentNullException(nameof(localizerOrderDetails));
		_localizerReport = localizerReport ?? throw new ArgumentNullException(nameof(localizerReport));
		_localizerEventDashboard = localizerEventDashboard ?? throw new ArgumentNullException(nameof(localizerEventDashboard));
		_localizerAreaSelector = localizerAreaSelector ?? throw new ArgumentNullException(nameof(localizerAreaSelector));
		_localizerEntranceSelector = localizerEntranceSelector ?? throw new ArgumentNullException(nameof(localizerEntranceSelector));
		_localizerTicketTypeSelector = localizerTicketTypeSelector ?? throw new ArgumentNullException(nameof(localizerTicketTypeSelector));
		_localizerEventDetails = localizerEventDetails ?? throw new ArgumentNullException(nameof(localizerEventDetails));
		_localizerMyDevice = localizerMyDevice ?? throw new ArgumentNullException(nameof(localizerMyDevice));
		_localizerLanguageSelector = localizerLanguageSelector ?? throw new ArgumentNullException(nameof(localizerLanguageSelector));
		_systemStatus = systemStatus ?? throw new ArgumentNullException(nameof(systemStatus));
		_batteryPowerSource = batteryPowerSource ?? throw new ArgumentNullException(nameof(batteryPowerSource));
		_batteryState = batteryState ?? throw new ArgumentNullException(nameof(batteryState));
		_batteryHealth = batteryHealth ?? throw new ArgumentNullException(nameof(batteryHealth));
		_energySaverStatus = energySaverStatus ?? throw new ArgumentNullException(nameof(energySaverStatus));
		_connectionStatus = connectionStatus ?? throw new ArgumentNullException(nameof(connectionStatus));
		_localizerUpdate = localizerUpdate ?? throw new ArgumentNullException(nameof(localizerUpdate));
	}
	/// <summary>
	/// Returns object even though both paths yield a string. The section is resolved before the key
	/// or parameter is used, so a bad section throws ArgumentOutOfRangeException whatever the other
	/// arguments are. A whitespace parameter such as " " counts as absent, so a text holding {0}
	/// comes back with the placeholder still in it.
	/// </summary>
	public object GetTranslation(string key, string section, string parameter)
	{
		// GetString yields a LocalizedString, not a plain string. It is kept in that form so one
		// value serves both the format path and the cast below, through its implicit conversion to
		// string.
		var localized = GetLocalizerForResource(section).GetString(key);
		// With a non-blank parameter the localized text is used as a format string, e.g. "Scanned
		// {0}" with "5" gives "Scanned 5"; a text without {0} comes back unchanged.
		if (!string.IsNullOrWhiteSpace(parameter))
		{
			// Only one argument is supplied, so a localized text that holds {1} or higher makes
			// string.Format throw FormatException. Braces meant literally must be doubled as {{
			// and }}, or the same exception follows. For example, "Gate {0}" with "3" gives "Gate
			// 3".
			return string.Format(localized, parameter.ToString());
		}
		// The cast takes the Value of the LocalizedString; when the key is missing this is usually
		// the key itself.
		return (string)localized;
	}

	/// <summary>
	/// Each section is accepted both bare and with its folder prefix, e.g. "ScanContext" and
	/// "Scanning/ScanContext"; "Shared" and "AreaConfigurationSearch" have only the bare form. Any
	/// other name throws.
	/// </summary>
	private IStringLocalizer GetLocalizerForResource(string section) => section switch
	{
		"AreaConfigurationSearch" => _localizerAreaConfigurationSearch,
		"EventSearch" or "DownloadItemSelection/EventSearch" => _localizerEventSearch,
		"DownloadItemSelectionPage" or "DownloadItemSelection/DownloadItemSelectionPage" => _localizerDownloadItemSelection,
		"PromoterSelection" or "DownloadItemSelection/PromoterSelection" => _localizerPromoterSelection,
		"Shared" => _localizerShared,
		"ScanningHub" or "Scanning/ScanningHub" => _localizerScanningHub,
		"ScanContext" or "Scanning/ScanContext" => _localizerScanContext,
		"OrderDetails" or "Scanning/OrderDetails" => _localizerOrderDetails,
		"Report" or "Report/Report" => _localizerReport,
		"EventDashboard" or "EventManagement/EventDashboard" => _localizerEventDashboard,
		"EventDetails" or "EventManagement/EventDetails" => _localizerEventDetails,
		"AreaSelector" or "EventManagement/AreaSelector" => _localizerAreaSelector,
		"EntranceSelector" or "EventManagement/EntranceSelector" => _localizerEntranceSelector,
		"TicketTypeSelector" or "EventManagement/TicketTypeSelector" => _localizerTicketTypeSelector,
		"MyDevice/MyDevice" or "MyDevice" => _localizerMyDevice,
		"MyDevice/LanguageSelector" or "LanguageSelector" => _localizerLanguageSelector,
		"SystemStatus" or "MyDevice/SystemStatus" => _systemStatus,
		"BatteryPowerSource" or "MyDevice/BatteryPowerSource" => _batteryPowerSource,
		"BatteryState" or "MyDevice/BatteryState" => _batteryState,
		"BatteryHealth" or "MyDevice/BatteryHealth" => _batteryHealth,
		"EnergySaverStatus" or "MyDevice/EnergySaverStatus" => _energySaverStatus,
		"MyDevice/ConnectionStatus" or "ConnectionStatus" => _connectionStatus,
		"Update" or "Update/Update" => _localizerUpdate,
		_ => throw new ArgumentOutOfRangeException(nameof(section), $"Developer note: you must pass a valid resource name/path for the {nameof(section)} parameter"),
	};
}
