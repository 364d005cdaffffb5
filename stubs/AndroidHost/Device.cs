// Stand-in for the Android host: it does the device's part in running the app. It installs the
// platform services, creates MainApplication (which builds the app through
// MauiProgram.CreateMauiApp), opens the app's window and starts it, then turns input into what a
// device would send: taps, typing, scanner broadcasts, NFC tags and back presses.
using System.Reflection;
using AccessControl.Maui;
using Android.Content;
using Android.Nfc;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;

namespace AndroidHost;

public sealed class DeviceOptions
{
    /// <summary>Android's Build.Brand; it picks the hardware scanner (ZEBRA, SUNMI, anything else).</summary>
    public string Brand { get; set; } = "ZEBRA";

    public string Model { get; set; } = "TC52";

    public string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "accesscontrol-device");

    public Version AppVersion { get; set; } = new(1, 0);
}

/// <summary>An alert the app shows, waiting for a button to be pressed.</summary>
public sealed class Alert(string title, string message, string accept, string? cancel, Action<bool> answer)
{
    public string Title { get; } = title;
    public string Message { get; } = message;
    public string Accept { get; } = accept;
    public string? Cancel { get; } = cancel;
    public void Answer(bool accepted) => answer(accepted);
    public override string ToString() => $"{Title}: {Message} [{Accept}{(Cancel is null ? "" : $" | {Cancel}")}]";
}

public sealed class HostDevice
{
    private readonly List<Alert> _alerts = [];

    private HostDevice(DeviceOptions options)
    {
        Options = options;
        Main = new MainLoop();
        Essentials = new Essentials(options.DataDirectory, options.AppVersion, options.Brand, options.Model);
    }

    public DeviceOptions Options { get; }
    public MainLoop Main { get; }
    public Essentials Essentials { get; }
    public MainApplication Application { get; private set; } = null!;
    public IServiceProvider Services => Application.Services;
    public Window Window { get; private set; } = null!;
    public MainActivity Activity { get; private set; } = null!;
    public List<Exception> Crashes { get; } = [];

    /// <summary>How many of the addresses the app opened the screen has shown.</summary>
    public int OpenedShown { get; set; }

    /// <summary>Every location the shell has shown, oldest first.</summary>
    public List<string> Visited { get; } = [];

    public AppShell Shell => (AppShell)Window.Page!;

    public Page? CurrentPage => Main.Invoke(() => (Page?)Window.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage);

    public IReadOnlyList<Alert> Alerts { get { lock (_alerts) return _alerts.ToList(); } }

    /// <summary>Powers the device on and starts the app.</summary>
    public static HostDevice Start(DeviceOptions? options = null)
    {
        var device = new HostDevice(options ?? new DeviceOptions());
        device.Main.Crashed += device.Crashes.Add;
        device.Main.Invoke(device.Boot);
        device.Main.Settle();
        device.Realize();
        return device;
    }

    private void Boot()
    {
        Android.OS.Build.Brand = Options.Brand;
        Android.OS.Build.Device = Options.Model;
        Essentials.Install(Main);
        // The battery's sticky broadcast, as Android keeps it for late receivers.
        new Android.App.Activity().SendStickyBroadcast(new Intent(Intent.ActionBatteryChanged).PutExtra(Android.OS.BatteryManager.ExtraHealth, (int)Android.OS.BatteryHealth.Good));
        DependencyService.Register<IFontNamedSizeService, FontNamedSizes>();

        Application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
        Android.App.Application.Context = Application;
        Application.OnCreate();

        var app = Services.GetRequiredService<IApplication>();
        var mauiContext = new MauiContext(Services);
        // The platform's animation manager, driven by the display's frames.
        typeof(MauiContext).GetMethod("AddSpecific", BindingFlags.Instance | BindingFlags.NonPublic)!.MakeGenericMethod(typeof(IAnimationManager))
            .Invoke(mauiContext, [new AnimationManager(new FrameTicker(Main))]);
        var applicationHandler = new WindowHandler();
        applicationHandler.SetMauiContext(mauiContext);
        ((Application)app).Handler = applicationHandler;
        Window = (Window)app.CreateWindow(new ActivationState(mauiContext));
        var windowHandler = new WindowHandler();
        windowHandler.SetMauiContext(mauiContext);
        Window.Handler = windowHandler;
        var shellHandler = new PageHandler();
        shellHandler.SetMauiContext(mauiContext);
        Window.Page!.Handler = shellHandler;
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        SubscribeToAlerts();

        Activity = new MainActivity();
        Activity.PerformCreate(null);
        Activity.PerformResume();

        Shell.Navigated += (_, e) =>
        {
            lock (Visited)
            {
                Visited.Add(e.Current.Location.ToString());
            }

            Main.Dispatch(RealizeContent);
        };
    }

    /// <summary>Builds the page of the shell section shown, as the renderer would.</summary>
    public void Realize()
    {
        Do(RealizeContent);
    }

    private void RealizeContent()
    {
        if (Shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
        {
            content.GetOrCreateContent();
        }
    }

    /// <summary>Runs an action on the main thread, then lets the app settle.</summary>
    public void Do(Action action)
    {
        Report(action);
        Main.Settle();
        Report(RealizeContent);
        Main.Settle();
    }

    /// <summary>
    /// Delivers an input the app may answer with a page shown for a few seconds (a scan's result):
    /// once a page has opened, it settles only while that page fills in, so it is printed while shown.
    /// </summary>
    private void Deliver(Action action)
    {
        int shown;
        lock (Visited) shown = Visited.Count;
        bool Opened() { lock (Visited) return Visited.Count > shown; }

        Report(action);
        Main.Settle(until: Opened);
        Report(RealizeContent);
        Main.Settle(until: Opened);
        if (Opened())
        {
            Main.Settle(TimeSpan.FromMilliseconds(100));
        }
    }

    /// <summary>Runs on the main thread; an exception is reported as the platform reports an unhandled one.</summary>
    private void Report(Action action)
    {
        try
        {
            Main.Invoke(action);
        }
        catch (Exception ex)
        {
            Crashes.Add(ex);
        }
    }

    public void Navigate(string route) => Do(() => _ = Shell.GoToAsync(route));

    /// <summary>Answers the oldest open alert by its button text; false when no alert has that button.</summary>
    public bool Answer(string button)
    {
        Alert? alert;
        lock (_alerts)
        {
            alert = _alerts.FirstOrDefault(a => string.Equals(a.Accept, button, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Cancel, button, StringComparison.OrdinalIgnoreCase));
            if (alert is null)
            {
                return false;
            }

            _alerts.Remove(alert);
        }

        Do(() => alert.Answer(string.Equals(alert.Accept, button, StringComparison.OrdinalIgnoreCase)));
        return true;
    }

    /// <summary>
    /// Presses the button, list item, tab or flyout item showing the text on the page shown;
    /// "TEXT in ROW" presses it in the list row that shows ROW, "TEXT #N" the nth that shows it.
    /// </summary>
    public bool Tap(string text)
    {
        if (Answer(text))
        {
            return true;
        }

        var tapped = Main.Invoke(() =>
        {
            var element = Screen.Find(CurrentPage, text);
            if (element is null && System.Text.RegularExpressions.Regex.Match(text, "^(.+) (?:in (.+)|#([0-9]+))$") is { Success: true } where)
            {
                element = where.Groups[2].Success
                    ? Screen.Find(Screen.Row(CurrentPage, where.Groups[2].Value), where.Groups[1].Value)
                    : Screen.Find(CurrentPage, where.Groups[1].Value, int.Parse(where.Groups[3].Value));
            }

            switch (element)
            {
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendClicked();
                    return true;
                case { } shown when Screen.TapTarget(shown) is { } target:
                    // Raises Tapped and runs the recognizer's command, as a tap on the screen does.
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(target.Tap, [target.View, null]);
                    return true;
                case { } item when Screen.Collection(item) is { } collection:
                    Screen.Select(collection, item.BindingContext);
                    return true;
            }

            if (Screen.Tabs(Shell).FirstOrDefault(t => t.Title == text).Content is { } content)
            {
                _ = Shell.GoToAsync("//" + content.Route);
                return true;
            }

            if (Screen.Flyout(Shell).FirstOrDefault(f => f.Title == text).Item is { } flyoutItem)
            {
                ((IShellController)Shell).OnFlyoutItemSelected(flyoutItem);
                return true;
            }

            return false;
        });
        Main.Settle();
        Realize();
        return tapped;
    }

    /// <summary>Enters the text into the page's first entry or search bar.</summary>
    public bool Type(string text)
    {
        var typed = Main.Invoke(() =>
        {
            if (Screen.Elements(CurrentPage).OfType<InputView>().FirstOrDefault(v => v.IsVisible && v.IsEnabled) is not { } input)
            {
                return false;
            }

            input.Text = text;
            if (input is SearchBar searchBar)
            {
                searchBar.SearchCommand?.Execute(searchBar.SearchCommandParameter ?? text);
            }
            else if (input is Entry entry)
            {
                entry.SendCompleted();
            }

            return true;
        });
        Main.Settle();
        return typed;
    }

    /// <summary>Sets the nth switch, check box, date picker or picker shown; a switch or check box without a value flips.</summary>
    public bool Set(int number, string value)
    {
        var set = Main.Invoke(() =>
        {
            switch (Screen.Settables(CurrentPage).ElementAtOrDefault(number - 1))
            {
                case Switch toggle:
                    toggle.IsToggled = value == "" ? !toggle.IsToggled : value == "on";
                    return true;
                case CheckBox check:
                    check.IsChecked = value == "" ? !check.IsChecked : value == "on";
                    return true;
                case DatePicker date when DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var day):
                    date.Date = day;
                    return true;
                case Picker picker when picker.Items.IndexOf(value) is >= 0 and var index:
                    picker.SelectedIndex = index;
                    return true;
                default:
                    return false;
            }
        });
        Main.Settle();
        Realize();
        return set;
    }

    /// <summary>
    /// Holds a code to the camera that is on: its handler, attached as the renderer attaches it,
    /// hands on a frame showing the code, as its analysis use case would.
    /// </summary>
    public bool Camera(string code, ZXing.BarcodeFormat format = ZXing.BarcodeFormat.QR_CODE)
    {
        var handler = Main.Invoke(() =>
        {
            if (Screen.Camera(CurrentPage) is not { } camera)
            {
                return null;
            }

            if (camera.Handler is not DorvoTia.Maui.Camera.CameraViewHandler attached)
            {
                attached = new DorvoTia.Maui.Camera.CameraViewHandler();
                attached.SetMauiContext(Window.Handler!.MauiContext!);
                camera.Handler = attached;
            }

            return attached;
        });
        if (handler is null)
        {
            return false;
        }

        // A grey frame (YUV 4:2:0) of 640 by 480 showing the code, its rows padded to 704 bytes as
        // many cameras align them.
        const int rowStride = 704;
        var matrix = new ZXing.MultiFormatWriter().encode(code, format, 640, 480);
        var luminance = new byte[rowStride * 480 * 3 / 2];
        for (var y = 0; y < 480; y++)
        {
            for (var x = 0; x < 640; x++)
            {
                luminance[y * rowStride + x] = matrix[x, y] ? (byte)0 : (byte)255;
            }
        }

        var frame = new DorvoTia.Maui.Camera.Analysis.FramePixelBuffer { Data = Java.Nio.ByteBuffer.Wrap(luminance), Size = new Size(640, 480), RowStride = rowStride };
        // Delivered as Scan delivers a broadcast, so the page the code opens is still shown when printed.
        Deliver(() => Task.Run(() => handler.FrameReady?.Invoke(handler, new DorvoTia.Maui.Camera.Controls.CameraViewFrameEventArgs(frame))).Wait());
        return true;
    }

    /// <summary>Sends the scanner broadcast of the device's brand, as its scanner would.</summary>
    public void Scan(string code)
    {
        var intent = Options.Brand.ToUpperInvariant() switch
        {
            "SUNMI" => new Intent("com.sunmi.scanner.ACTION_DATA_CODE_RECEIVED").PutExtra("data", code),
            _ => new Intent(AccessControl.Maui.Platforms.Android.Scanning.Zebra.ZebraDataWedgeReceiver.IntentAction)
                .PutExtra("com.motorolasolutions.emdk.datawedge.source", "scanner")
                .PutExtra("com.motorolasolutions.emdk.datawedge.label_type", "LABEL-TYPE-CODE128")
                .PutExtra("com.motorolasolutions.emdk.datawedge.data_string", code),
        };
        Deliver(() => Android.App.Application.Context.SendBroadcast(intent));
    }

    /// <summary>Holds an NFC tag with the given id (hex) to the device.</summary>
    public void Nfc(string hex)
    {
        var intent = new Intent(NfcAdapter.ActionTagDiscovered).PutExtra(NfcAdapter.ExtraTag, new Tag(Convert.FromHexString(hex)));
        Deliver(() => Activity.PerformNewIntent(intent));
    }

    public void Back() => Do(Activity.OnBackPressed);

    /// <summary>Powers the device off: the app's sync stops and its main thread ends.</summary>
    public void Stop()
    {
        Main.Invoke(() => Essentials.Connectivity.Online = false);
        Main.Invoke(() => Services.GetRequiredService<AccessControl.ViewModels.Sync.ISyncScheduler>().Stop(CancellationToken.None)).Wait(TimeSpan.FromSeconds(10));
        // Work still under way (a sync's last call, a navigation) ends while this app is the
        // current one, so it can't reach the app of a device started next.
        Main.Settle();
        Main.Stop();
        Android.Content.Context.EndProcess();
        // Its log sink ends with the process, so no late batch reaches the server of a device started next.
        Serilog.Log.CloseAndFlush();
    }

    private void SubscribeToAlerts()
    {
        var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Window)!;
        var subscriptionType = alertManager.GetType().Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription")!;
        var proxy = DispatchProxy.Create(subscriptionType, typeof(AlertSubscription));
        ((AlertSubscription)proxy).Device = this;
        alertManager.GetType().GetField("_subscription", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(alertManager, proxy);
    }

    internal void Show(Alert alert)
    {
        lock (_alerts)
        {
            _alerts.Add(alert);
        }
    }

    /// <summary>Android's named font sizes, in device-independent units.</summary>
    public sealed class FontNamedSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 14, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
            _ => 14,
        };
    }

    /// <summary>The display's frame clock: it fires on the main thread, as Android's choreographer does.</summary>
    private sealed class FrameTicker(MainLoop main) : ITicker
    {
        private readonly IDispatcherTimer _timer = main.CreateTimer();

        public bool IsRunning => _timer.IsRunning;
        public bool SystemEnabled => true;
        public int MaxFps { get; set; } = 60;
        public Action Fire { get; set; } = () => { };

        public void Start()
        {
            _timer.Interval = TimeSpan.FromSeconds(1.0 / MaxFps);
            _timer.Tick -= OnTick;
            _timer.Tick += OnTick;
            _timer.Start();
        }

        public void Stop() => _timer.Stop();

        private void OnTick(object? sender, EventArgs e) => Fire();
    }

    /// <summary>The application's and window's platform side: it only carries the MAUI context the pages are made in.</summary>
    private sealed class WindowHandler() : Microsoft.Maui.Handlers.ElementHandler<IElement, object>(new PropertyMapper<IElement, WindowHandler>())
    {
        protected override object CreatePlatformElement() => new();
    }

    /// <summary>The shell's platform side: with it the shell counts as shown, so its alerts are raised.</summary>
    private sealed class PageHandler() : Microsoft.Maui.Handlers.ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>())
    {
        protected override object CreatePlatformView() => new();
    }

    /// <summary>Receives the app's alerts and action sheets, as the platform's dialogs would.</summary>
    public class AlertSubscription : DispatchProxy
    {
        internal HostDevice Device { get; set; } = null!;

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            switch (args?[1])
            {
                case AlertArguments alert:
                    Device.Show(new Alert(alert.Title, alert.Message, alert.Accept ?? alert.Cancel, alert.Accept is null ? null : alert.Cancel, alert.SetResult));
                    break;
                case ActionSheetArguments sheet:
                    Device.Show(new Alert(sheet.Title, string.Join(", ", sheet.Buttons), sheet.Buttons.FirstOrDefault() ?? sheet.Cancel, sheet.Cancel,
                        accepted => sheet.SetResult(accepted ? sheet.Buttons.FirstOrDefault() : sheet.Cancel)));
                    break;
            }

            return null;
        }
    }
}
