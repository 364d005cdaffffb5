/*
 * Turns DataWedge broadcast intents into two events: scanner status text and scanned barcode data.
 * OnReceive tests each intent three independent ways, so one intent may raise StatusChangeReceived
 * twice and ScanDataReceived once.
 */
using global::Android.Content;
using global::Android.OS;
using AccessControl.ViewModels.Infrastructure.Scanning;

namespace AccessControl.Maui.Platforms.Android.Scanning.Zebra;

[BroadcastReceiver]
public class ZebraDataWedgeReceiver : BroadcastReceiver
{
    public event EventHandler<StatusEventArgs>? ScanDataReceived;
    public event EventHandler<string>? StatusChangeReceived;

    private const string SOURCE_TAG = "com.motorolasolutions.emdk.datawedge.source";
    private const string LABEL_TYPE_TAG = "com.motorolasolutions.emdk.datawedge.label_type";
    private const string DATA_STRING_TAG = "com.motorolasolutions.emdk.datawedge.data_string";

    public const string IntentAction = "barcodescanner.RECVR";
    public const string IntentCategory = "android.intent.category.DEFAULT";
    public const string ResultAction = "com.symbol.datawedge.api.RESULT_ACTION";
    public const string ResultCategory = "com.symbol.datawedge.api.RESULT_CATEGORY";
    public const string ResultNotification = "com.symbol.datawedge.api.NOTIFICATION";
    public const string ResultDataWedgeStatus = "com.symbol.datawedge.api.RESULT_GET_DATAWEDGE_STATUS";

    /// <summary>
    /// The intent is taken as non-null, and its action must also be set, since the barcode check
    /// dereferences it.
    /// </summary>
    public override void OnReceive(Context? context, Intent? i)
    {
        //  Look for the notification extra
        if (i!.HasExtra(ResultNotification))
        {
            // Notification bundles carry NOTIFICATION_TYPE; only SCANNER_STATUS ones are passed
            // on, and any other type is ignored.
            Bundle? notificationExtras = i.GetBundleExtra(ResultNotification);
            string? notificationType = notificationExtras!.GetString("NOTIFICATION_TYPE");

            // Switch on the type of notification. Only monitoring Scanner notifications
            if (notificationType == "SCANNER_STATUS")
            {
                string? status = notificationExtras.GetString("STATUS");

                StatusChangeReceived?.Invoke(this, status);
            }
        }

        // Look for a status response
        if (i.HasExtra(ResultDataWedgeStatus))
        {
            string? status = i.GetStringExtra(ResultDataWedgeStatus);

            StatusChangeReceived?.Invoke(this, status);
        }

        //  Check to see if it is a barcode intent
        if (i.Action!.Equals(IntentAction))
        {
            // Both start empty so that an intent without usable scan data still raises the event,
            // just with empty strings.
            string? data = "";
            string? labelType = "";

            string? source = i.GetStringExtra(SOURCE_TAG); //  See EXTRA_SOURCE for available source values
            if (source == null)
            {
                source = "scanner";
            }

            string? barcode = i.GetStringExtra(DATA_STRING_TAG);

            // Length is 0 when the extra is missing, so null and empty barcodes are treated alike.
            int length = barcode != null ? barcode.Length : 0;

            // Only scans from the scanner source produce data; other sources fall through with
            // empty data and label type.
            if (source.Equals("scanner") && barcode != null && length > 0)
            {
                //  Fetch the label type
                labelType = i.GetStringExtra(LABEL_TYPE_TAG);
                if (labelType != null && labelType.Length > 0)
                {
                    //   ----- remove the new LABEL_ type from the returned string
                    labelType = labelType.Substring(11);
                }
                else
                {
                    labelType = "Unknown";
                }

                // The barcode gets a CRLF suffix, so 12345 is delivered as 12345 followed by
                // carriage return and line feed.
                data = barcode.ToString() + "\r\n";
            }

            // Raised for every intent with the matching action, even when data is empty.
            ScanDataReceived?.Invoke(this, new StatusEventArgs(data, labelType));
        }
    }
}
