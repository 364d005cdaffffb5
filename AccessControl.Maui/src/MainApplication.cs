/*
 * Android application entry point, built by the runtime through the JNI handle constructor. It
 * creates the MAUI app from MauiProgram.
 */
using Android.App;
using Android.Runtime;

namespace AccessControl.Maui;

[Application]
public class MainApplication : MauiApplication
{
    

    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }
    protected override MauiApp CreateMauiApp()
    {
        return MauiProgram.CreateMauiApp();
    }
}
