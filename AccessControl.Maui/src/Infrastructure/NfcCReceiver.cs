/*
 * Passes an NFC data callback to the NfcReader held by the current MainActivity. Each call
 * replaces the previous callback. The cast throws if the current activity is not a MainActivity.
 */
using Android.Nfc;
using AccessControl.Maui.Platforms.Android;
using AccessControl.Maui.Platforms.Android.NFC;

namespace AccessControl.Maui.Infrastructure
{
    public class NfcCReceiver
    {
        private static NfcReader GetNfcBase()
        {
            return ((MainActivity)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!).nfcReader;
        }

        public static void SetOnRFidReceive(OnNfcDataReceive receivedData)
        {
            GetNfcBase().OnNfcDataReceive = receivedData;
        }
    }
}
