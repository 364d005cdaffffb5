/*
 * Main launcher activity. It creates an NFC reader on startup and passes resume and new-intent
 * events to it. It also turns back into a double-press exit whenever the app shell asks to
 * intercept back navigation. The time of the last back press is kept between presses.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AccessControl.Maui.Platforms.Android.NFC;
using Android.Content.PM;
using AccessControl.Resources;
using DorvoTia.Maui.Camera.Controls;
using Microsoft.Maui.Media;

namespace AccessControl.Maui;

/// <summary>
/// The listed configuration changes are handled by the running activity instead of destroying and
/// recreating it, so the NFC reader created in OnCreate survives rotation and resizing.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges =
    ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
    /// <summary>
    /// Starts at DateTime.MinValue, so the first back press can never fall inside the exit window.
    /// </summary>
    private DateTime _backPressedTime;
    public NfcReader nfcReader;
    private static readonly TimeSpan _backPressedDelay = TimeSpan.FromMilliseconds(1750);

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        
        // OnResume and OnNewIntent use this reader, so it must be created here before either of
        // them runs.
        nfcReader = new NfcReader(this);

    }

    protected override void OnResume()
    {
        base.OnResume();

        nfcReader.OnResume();
    }


    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);

        nfcReader.OnNewIntent(intent);


    }


    public override void OnBackPressed()
    {
        // A second press within 1750 ms of the previous one goes straight to default back
        // handling. For example, presses at 0 s and 1.5 s give 1.75 > 1.5, so the app exits.
        if (_backPressedTime + _backPressedDelay > DateTime.UtcNow)
        {
            base.OnBackPressed();
        }
        else
        {
            // When the shell intercepts, the first press only shows a hint and does not navigate.
            if ((Shell.Current as AppShell)!.ShouldInterceptBackNavigation)
            {
                var toast = Android.Widget.Toast.MakeText(this.BaseContext, Shared.PressBackAgainToExit, Android.Widget.ToastLength.Short);
                toast?.Show();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        // The time is updated on every press, including presses that already navigated.
        _backPressedTime = DateTime.UtcNow;

    }
  

}
