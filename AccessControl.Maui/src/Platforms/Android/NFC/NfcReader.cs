/*
 * Reads NFC tag ids for an Android activity by enabling foreground dispatch on resume. When a
 * tag-discovered intent arrives, it turns the tag id into a hex string and passes it to the
 * OnNfcDataReceive callback.
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;
using AccessControl.Maui.Infrastructure;

namespace AccessControl.Maui.Platforms.Android.NFC
{
    public class NfcReader
    {
        NfcAdapter _nfcAdapter;
        Activity _activity;

        public string recordString;
        public OnNfcDataReceive OnNfcDataReceive;

        public NfcReader(Activity activity)
        {
            _activity = activity;

            _nfcAdapter = NfcAdapter.GetDefaultAdapter(_activity);
        }

        /// <summary>
        /// Does nothing on devices without an NFC adapter, since the constructor then holds null.
        /// </summary>
        public void OnResume()
        {
            if (_nfcAdapter != null)
            {
                var tagDiscovered = new IntentFilter(NfcAdapter.ActionTagDiscovered);
                var ndefDetected = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
                var techDiscovered = new IntentFilter(NfcAdapter.ActionTechDiscovered);
                var Filters = new[] { ndefDetected, tagDiscovered, techDiscovered};

                // SingleTop makes the system deliver the tag to the running activity through
                // OnNewIntent instead of starting a new instance.
                var intent = new Intent(_activity, _activity.GetType()).AddFlags(ActivityFlags.SingleTop);
                // The pending intent must be mutable so the system can add the tag extras to it.
                var pendingIntent = PendingIntent.GetActivity(_activity, 0, intent, PendingIntentFlags.Mutable);

                _nfcAdapter.EnableForegroundDispatch(_activity, pendingIntent, Filters, null);
            }
        }


        public void OnNewIntent(Intent intent)
        {
            // NDEF and tech intents also reach this activity through the filters, but they return
            // here without a callback.
            if (intent.Action != NfcAdapter.ActionTagDiscovered)
            {
                return;
            }

            var tagResult =  GetTagResult(intent);
            if(OnNfcDataReceive != null)
            {
                OnNfcDataReceive(tagResult);
            }
        }

        string GetTagResult(Intent intent)
        {
            string tagValue = string.Empty;

            try
            {
                var tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);
                // BitConverter gives dash-separated hex, so bytes 0x04 and 0xA1 become "04-A1" and
                // then "04A1" once the dashes are removed.
                tagValue = BitConverter.ToString(tag.GetId());
                tagValue = tagValue.Replace("-", "");
            }
            catch(Exception)
            {
            }

            // If reading the tag throws, the initial empty string is returned instead.
            return tagValue;
        }
    }
}
