using global::Android.Content;
using global::Android.OS;
using AccessControl.ViewModels.Infrastructure.Scanning;
using Application = global::Android.App.Application;

namespace AccessControl.Maui.Platforms.Android.Scanning.Zebra;

/// <summary>
/// A Zebra device's built-in scanner, driven through DataWedge intents: scans and scanner status
/// arrive as broadcasts to a ZebraDataWedgeReceiver.
/// </summary>
public class ZebraScanner : IScanner
{
    private const string DataWedgeAction = "com.symbol.datawedge.api.ACTION";
    private const string NotificationAction = "com.symbol.datawedge.api.NOTIFICATION_ACTION";
    private const string ProfileName = "AccessControl";

    /// <summary>
    /// A single receiver instance is registered and unregistered as the scanner is enabled and
    /// disabled.
    /// </summary>
    private readonly ZebraDataWedgeReceiver _receiver = new();
    private Context _context;
    /// <summary>
    /// Guards against registering the same receiver twice, and against unregistering it when it was
    /// never registered.
    /// </summary>
    private bool _registered;

    public event EventHandler<StatusEventArgs> OnScanDataCollected;
    public event EventHandler<bool> OnConnectedChanged;

    /// <summary>
    /// An empty string stands in when Build.Device is null.
    /// </summary>
    public string DeviceName => Build.Device ?? "";

    public ZebraScanner()
    {
        // Scan data is re-raised with this scanner as sender.
        _receiver.ScanDataReceived += (s, scanData) => OnScanDataCollected?.Invoke(this, scanData);
        // DataWedge reports DISABLED when the scanner is off; any other status means it answers.
        _receiver.StatusChangeReceived += (s, status) => OnConnectedChanged?.Invoke(this, status != null && status != "DISABLED" && status != "DISCONNECTED");
    }

    public void Enable()
    {
        // The context is captured even when already registered, so Send and Disable use it.
        _context = Application.Context;
        if (_registered || _context == null)
        {
            return;
        }

        // Android matches an intent only if every category it carries is listed here, so result
        // broadcasts need both categories added.
        var filter = new IntentFilter();
        filter.AddAction(ZebraDataWedgeReceiver.IntentAction);
        filter.AddAction(ZebraDataWedgeReceiver.ResultAction);
        filter.AddAction(NotificationAction);
        filter.AddCategory(ZebraDataWedgeReceiver.IntentCategory);
        filter.AddCategory(ZebraDataWedgeReceiver.ResultCategory);
        _context.RegisterReceiver(_receiver, filter);
        _registered = true;
    }

    /// <summary>
    /// Does nothing unless registered. Once unregistered, no status broadcasts arrive, so
    /// disconnected is reported here.
    /// </summary>
    public void Disable()
    {
        if (_registered && _context != null)
        {
            _context.UnregisterReceiver(_receiver);
            _registered = false;
            OnConnectedChanged?.Invoke(this, false);
        }
    }

    /// <summary>
    /// Creates the DataWedge profile that sends scans to this app as broadcasts, and asks for
    /// scanner status notifications.
    /// </summary>
    public void Initialize()
    {
        // Builds the INTENT plugin settings that send scans with the receiver's action and
        // category.
        var intentProperties = new Bundle();
        intentProperties.PutString("intent_output_enabled", "true");
        intentProperties.PutString("intent_action", ZebraDataWedgeReceiver.IntentAction);
        intentProperties.PutString("intent_category", ZebraDataWedgeReceiver.IntentCategory);
        intentProperties.PutString("intent_delivery", "2");

        var intentPlugin = new Bundle();
        intentPlugin.PutString("PLUGIN_NAME", "INTENT");
        intentPlugin.PutString("RESET_CONFIG", "true");
        intentPlugin.PutBundle("PARAM_LIST", intentProperties);

        var profile = new Bundle();
        profile.PutString("PROFILE_NAME", ProfileName);
        profile.PutString("PROFILE_ENABLED", "true");
        profile.PutString("CONFIG_MODE", "CREATE_IF_NOT_EXIST");
        profile.PutBundle("PLUGIN_CONFIG", intentPlugin);
        // Must run before scans can arrive as broadcasts to ZebraDataWedgeReceiver.
        SendCommand("com.symbol.datawedge.api.SET_CONFIG", profile);

        var notification = new Bundle();
        notification.PutString("APPLICATION_NAME", ProfileName);
        notification.PutString("NOTIFICATION_TYPE", "SCANNER_STATUS");
        SendCommand("com.symbol.datawedge.api.REGISTER_FOR_NOTIFICATION", notification);
    }

    /// <summary>
    /// The command takes no real argument, so an empty string is sent as its value.
    /// </summary>
    public void GetStatus() => SendCommand("com.symbol.datawedge.api.GET_DATAWEDGE_STATUS", "");

    /// <summary>
    /// Starts or stops a scan, as the trigger would.
    /// </summary>
    public void Read() => SendCommand("com.symbol.datawedge.api.SOFT_SCAN_TRIGGER", "TOGGLE_SCANNING");

    /// <summary>
    /// Two overloads, because a command's value is either a string or a Bundle.
    /// </summary>
    private void SendCommand(string command, string value) => Send(new Intent(DataWedgeAction).PutExtra(command, value));

    private void SendCommand(string command, Bundle value) => Send(new Intent(DataWedgeAction).PutExtra(command, value));

    /// <summary>
    /// Falls back to Application.Context before Enable has run. Every command asks for a result
    /// broadcast, which the receiver gets through ResultAction.
    /// </summary>
    private void Send(Intent intent)
    {
        (_context ?? Application.Context)?.SendBroadcast(intent.PutExtra("SEND_RESULT", "true"));
    }
}
