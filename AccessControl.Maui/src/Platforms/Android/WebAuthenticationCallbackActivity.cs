/*
 * Receives browser redirects to the app's custom callback scheme and host, and hands them to the
 * MAUI web authenticator through the base callback activity. It is exported so the browser can
 * start it, and NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Microsoft.Maui.Authentication;

namespace AccessControl.Maui.Platforms.Android
{
    [Activity(NoHistory = true, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop, Exported = true)]
    [IntentFilter(new[] { global::Android.Content.Intent.ActionView },
    Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable },
    DataScheme = "see.accesscontrol.app", DataHost="callback")]
    public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
    { 
        
    }
}
