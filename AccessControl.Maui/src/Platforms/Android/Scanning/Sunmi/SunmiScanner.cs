using Android.App;
using Android.Content;
using Android.OS;
using Application = global::Android.App.Application;
using AccessControl.ViewModels.Infrastructure.Scanning;

namespace AccessControl.Maui.Platforms.Android.Scanning.Sunmi
{
    /// <summary>
    /// Receives barcodes in broadcast mode. Initialize switches the scanner's output to broadcast,
    /// and Enable registers the receiver for decoded codes.
    /// </summary>
    public class SunmiScanner : IScanner
    {
        private Context _context;

        private bool _bRegistered;

        private static readonly string ACTION_DATA_CODE_RECEIVED = "com.sunmi.scanner.ACTION_DATA_CODE_RECEIVED";
        private static readonly string ACTION_BAR_DEVICES_SETTING = "com.sunmi.scanner.ACTION_BAR_DEVICES_SETTING";

        private readonly SunmiBroadcastReceiver _broadcastReceiver;

        public event EventHandler<StatusEventArgs> OnScanDataCollected;
        public event EventHandler<bool> OnConnectedChanged;

        public string DeviceName => Build.Device ?? "";

        public SunmiScanner()
        {
            _context = Application.Context;

            _broadcastReceiver = new SunmiBroadcastReceiver();
            // Re-raises receiver events with this scanner as the sender, so subscribers see the
            // IScanner rather than the receiver.
            _broadcastReceiver.ScanDataReceived += (s, scanData) =>
            {
                OnScanDataCollected?.Invoke(this, scanData);
            };
        }

        public void GetStatus()
        {
        }

        public void Disable()
        {
            // Android throws when unregistering a receiver that is not registered, so Disable does
            // nothing unless Enable registered it.
            if (_broadcastReceiver != null && _context != null && _bRegistered)
            {
                _context.UnregisterReceiver(_broadcastReceiver);
                OnConnectedChanged?.Invoke(this, false);
                _bRegistered = false;
            }
        }

        public void Enable()
        {
            _context = Application.Context;

            if (_broadcastReceiver != null && _context != null)
            {
                var filter = new IntentFilter();
                filter.AddAction(ACTION_DATA_CODE_RECEIVED);

                _context.RegisterReceiver(_broadcastReceiver, filter);
                OnConnectedChanged?.Invoke(this, true);
                _bRegistered = true;
            }
        }

        /// <summary>
        /// Scans arrive only through the broadcast receiver, so there is no on-demand read.
        /// </summary>
        public void Read()
        {
            throw new NotSupportedException();
        }

        public void Initialize()
        {
            // With no argument, the output is always set to broadcast (3), which the receiver
            // registered in Enable depends on.
            SetOutputMethod();
        }

        /// <summary>
        /// Specify Output Method for Scanner KeyEvent or Broadcast
        /// In KeyEvent mode, scan results can be obtained directly using event
        /// In broadcast mode, scan results are carried in broadcast intent
        /// When broadcasting, you need to register a broadcast receiver to obtain the following data:
        /// SEND_KEYEVENT = 1     //flag for KeyEvent
        /// SEND_BROADCAST = 3    //flag for broadcast
        /// DIRECT_INPUT = 1      //flag for DI, DI means KeyEvent
        /// SCANINBB = 3          //flag for mobile broadcast
        /// Note: Barcodes will not be copied to the clipboard during broadcast mode.
        ///        Input via KeyEvent will also copy the scan result into the clipboard.
        /// </summary>
        private void SetOutputMethod(bool enableKeyboard = false)
        {
            Intent i = new Intent();
            i.SetAction(ACTION_BAR_DEVICES_SETTING);
            i.PutExtra("type", enableKeyboard ? 1 : 3);
            _context.SendBroadcast(i);
        }
    }
}
