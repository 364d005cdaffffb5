/*
 * Receives scanner broadcasts and raises ScanDataReceived with the decoded text from the data
 * extra. SunmiScanner subscribes to this event and registers the receiver.
 */
using Android.App;
using Android.Content;
using AccessControl.ViewModels.Infrastructure.Scanning;


namespace AccessControl.Maui.Platforms.Android.Scanning.Sunmi
{
    [BroadcastReceiver]
    public class SunmiBroadcastReceiver : BroadcastReceiver
    {
        private const string DATA = "data";
        private const string SOURCE = "source_byte";

        public event EventHandler<StatusEventArgs> ScanDataReceived;

        public override void OnReceive(Context context, Intent i)
        {
            string data = i.GetStringExtra(DATA);
            var source = i.GetByteArrayExtra(SOURCE);

            // Broadcasts whose data extra is missing or empty raise no event.
            if (data != null && !string.IsNullOrEmpty(data))
            {
                ScanDataReceived?.Invoke(this, new StatusEventArgs(data));
            }
        }
    }
}
