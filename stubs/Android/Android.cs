// Stand-in for the Android platform (a device and its OS): the Android members the app calls.
// Intents, bundles and broadcast receivers work in memory: a broadcast sent through a context
// reaches the OnReceive of every receiver registered with a matching filter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}

namespace Android.Util
{
    public sealed class Size(int width, int height) : Java.Lang.Object
    {
        public int Width { get; } = width;

        public int Height { get; } = height;
    }
}

namespace Android.OS
{
    /// <summary>Key-value extras, kept in memory.</summary>
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new();

        public void PutString(string key, string value) => Values[key] = value;

        public void PutBundle(string key, Bundle value) => Values[key] = value;

        public void PutStringArray(string key, string[] value) => Values[key] = value;

        public void PutParcelableArray(string key, Bundle[] value) => Values[key] = value;

        public string GetString(string key) => Values.GetValueOrDefault(key) as string;

        public Bundle GetBundle(string key) => Values.GetValueOrDefault(key) as Bundle;

        public bool ContainsKey(string key) => Values.ContainsKey(key);
    }

    /// <summary>The device's build information; the host sets it as a device would report it.</summary>
    public static class Build
    {
        public static string Brand { get; set; } = "generic";

        public static string Device { get; set; } = "generic";

        public static string Manufacturer { get; set; } = "generic";

        public static string Model { get; set; } = "generic";
    }

    public static class BatteryManager
    {
        public const string ExtraHealth = "health";
    }

    public enum BatteryHealth
    {
        Unknown = 1,
        Good = 2,
        Overheat = 3,
        Dead = 4,
        OverVoltage = 5,
        UnspecifiedFailure = 6,
        Cold = 7,
    }
}

namespace Android.Content
{
    using Android.OS;

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly Bundle _extras = new();
        private readonly List<string> _categories = new();

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public IList<string> Categories => _categories;

        public Bundle Extras => _extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, byte[] value) => Put(name, value);

        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        public bool HasExtra(string name) => _extras.Values.ContainsKey(name);

        public string GetStringExtra(string name) => _extras.Values.GetValueOrDefault(name) as string;

        public int GetIntExtra(string name, int defaultValue) => _extras.Values.GetValueOrDefault(name) is int value ? value : defaultValue;

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.Values.GetValueOrDefault(name) is bool value ? value : defaultValue;

        public byte[] GetByteArrayExtra(string name) => _extras.Values.GetValueOrDefault(name) as byte[];

        public Bundle GetBundleExtra(string name) => _extras.Values.GetValueOrDefault(name) as Bundle;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.Values.GetValueOrDefault(name) as Java.Lang.Object;

        private Intent Put(string name, object value)
        {
            _extras.Values[name] = value;
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new();
        private readonly List<string> _categories = new();

        public IntentFilter() { }

        public IntentFilter(string action) => _actions.Add(action);

        public void AddAction(string action) => _actions.Add(action);

        public void AddCategory(string category) => _categories.Add(category);

        /// <summary>An intent matches when its action is one of the filter's.</summary>
        public bool Matches(Intent intent) => intent.Action != null && _actions.Contains(intent.Action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }

        public bool Exported { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    /// <summary>
    /// A context of the one app process: receivers registered through any context share one
    /// registry, as they do on a device.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string WifiService = "wifi";
        public const string InputMethodService = "input_method";

        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new();
        private static readonly Dictionary<string, Intent> StickyIntents = new();

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Context BaseContext => this;

        public ContentResolver ContentResolver { get; } = new();

        /// <summary>Registers a receiver; with none, answers the last sticky intent that matches.</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                if (receiver != null)
                {
                    Receivers.Add((receiver, filter));
                }

                return StickyIntents.Values.FirstOrDefault(filter.Matches);
            }
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>Delivers the intent to every receiver whose filter matches it.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Receivers)
            {
                targets = Receivers.Where(r => r.Filter.Matches(intent)).Select(r => r.Receiver).ToList();
            }

            foreach (var receiver in targets)
            {
                receiver.OnReceive(this, intent);
            }
        }

        /// <summary>The app's process ends: its receivers and the sticky intents go with it.</summary>
        public static void EndProcess()
        {
            lock (Receivers)
            {
                Receivers.Clear();
                StickyIntents.Clear();
            }
        }

        /// <summary>Keeps the intent for later RegisterReceiver calls, then broadcasts it.</summary>
        public void SendStickyBroadcast(Intent intent)
        {
            lock (Receivers)
            {
                StickyIntents[intent.Action] = intent;
            }

            SendBroadcast(intent);
        }

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            ConnectivityService => new Android.Net.ConnectivityManager(),
            WifiService => new Android.Net.Wifi.WifiManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null,
        };
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000,
        Mutable = 0x2000000,
        Immutable = 0x4000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) => Intent = intent;

        public Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(intent);
    }

    /// <summary>The app process's application object; Context is the process-wide context.</summary>
    public class Application : Context
    {
        public static Context Context { get; set; } = new Context();

        public Application() { }

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public override Context ApplicationContext => Context;

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        public Android.Views.Window Window { get; } = new();

        public Intent Intent { get; set; }

        public override Context ApplicationContext => Application.Context;

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnNewIntent(Intent intent) { }

        public virtual void OnBackPressed() => Finished = true;

        /// <summary>Set once a back press leaves the activity.</summary>
        public bool Finished { get; protected set; }

        public void Finish() => Finished = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public bool NoHistory { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }
    }
}

namespace Android.Nfc
{
    using Android.App;
    using Android.Content;

    /// <summary>An NFC tag, known by its id.</summary>
    public sealed class Tag(byte[] id) : Java.Lang.Object
    {
        public byte[] GetId() => id;
    }

    /// <summary>The device's NFC adapter; foreground dispatch is recorded per activity.</summary>
    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        private static readonly NfcAdapter Default = new();

        public static NfcAdapter GetDefaultAdapter(Context context) => Default;

        public Activity ForegroundActivity { get; private set; }

        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists) => ForegroundActivity = activity;

        public void DisableForegroundDispatch(Activity activity) => ForegroundActivity = null;
    }
}

namespace Android.Nfc.Tech
{
}

namespace Android.Provider
{
    using Android.Content;

    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's id; the host may set it.</summary>
            public static string DeviceId { get; set; } = Guid.NewGuid().ToString("N")[..16];

            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? DeviceId : null;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public Java.Lang.Object WindowToken { get; } = new();
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new();
    }
}

namespace Android.Views.InputMethods
{
    using Android.Content;

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    /// <summary>The on-screen keyboard; it records whether it is shown.</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public static bool KeyboardShown { get; set; }

        public static InputMethodManager FromContext(Context context) => new();

        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags)
        {
            var wasShown = KeyboardShown;
            KeyboardShown = false;
            return wasShown;
        }
    }
}

namespace Android.Widget
{
    using Android.Content;

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message; the last one shown is kept for the host to print.</summary>
    public sealed class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        public static string LastShown { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);

        public void Show() => LastShown = _text;
    }
}

namespace Android.Webkit
{
}

namespace Android.Net
{
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    public sealed class Network : Java.Lang.Object
    {
    }

    public sealed class LinkAddress(Java.Net.InetAddress address) : Java.Lang.Object
    {
        public Java.Net.InetAddress Address { get; } = address;
    }

    public sealed class LinkProperties(IList<LinkAddress> linkAddresses) : Java.Lang.Object
    {
        public IList<LinkAddress> LinkAddresses { get; } = linkAddresses;
    }

    /// <summary>The machine's own network interfaces, as the device's network.</summary>
    public sealed class ConnectivityManager : Java.Lang.Object
    {
        public Network ActiveNetwork { get; } = new();

        public LinkProperties GetLinkProperties(Network network) => new(
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => new LinkAddress(a.Address.AddressFamily == AddressFamily.InterNetwork ? new Java.Net.Inet4Address(a.Address) : new Java.Net.InetAddress(a.Address)))
                .ToList());
    }
}

namespace Android.Net.Wifi
{
    public sealed class WifiInfo : Java.Lang.Object
    {
        public string BSSID { get; init; }

        public string SSID { get; init; }

        public int Rssi { get; init; }
    }

    /// <summary>A device without Wi-Fi on: no connection info.</summary>
    public sealed class WifiManager : Java.Lang.Object
    {
        public bool IsWifiEnabled => false;

        public WifiInfo ConnectionInfo { get; } = new();
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Notification = 5,
    }

    public enum Tone
    {
        PropAck = 25,
        SupError = 17,
    }

    /// <summary>The device's tone generator; the tones it played are kept, newest last.</summary>
    public sealed class ToneGenerator(Stream streamType, int volume) : Java.Lang.Object
    {
        public static List<Tone> Played { get; } = new();

        public bool StartTone(Tone toneType, int durationMs)
        {
            lock (Played)
            {
                Played.Add(toneType);
            }

            return true;
        }
    }
}
