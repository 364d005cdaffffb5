/*
 * Hides the Android soft keyboard for the app's current activity, implementing the shared keyboard
 * dismissal interface.
 */
using AccessControl.Core.Services.Interfaces;
using Android.Views.InputMethods;
using Microsoft.Maui.ApplicationModel;

namespace AccessControl.Maui.Platforms.Android;

public class AndroidKeyboardDismissalService : IKeyboardDismissalService
{
    public void DismissKeyboard()
    {
        var activity = Platform.CurrentActivity;
        var imm = InputMethodManager.FromContext(activity!.ApplicationContext!);
        // NotAlways leaves the keyboard up if the user explicitly opened it.
        imm!.HideSoftInputFromWindow(activity!.Window!.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
    }
}
