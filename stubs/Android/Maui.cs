// Stand-in for MAUI's Android-only surface (MauiApplication, MauiAppCompatActivity,
// WebAuthenticatorCallbackActivity, Platform.CurrentActivity, the handlers' Context), the Android
// HTTP handler and the resource designer base types an Android build generates.
using System;
using Android.Content;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    using Microsoft.Maui.Hosting;

    /// <summary>The Android application that builds the MAUI app when the process starts.</summary>
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Current = this;
            IPlatformApplication.Current = this;
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
            base.OnCreate();
        }
    }

    /// <summary>The activity that hosts the MAUI window; it becomes the current activity when created.</summary>
    public class MauiAppCompatActivity : Android.App.Activity, AndroidX.Lifecycle.ILifecycleOwner
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            PlatformExtensions.Activity = this;
        }

        protected override void OnResume()
        {
            base.OnResume();
            PlatformExtensions.Activity = this;
        }

        /// <summary>A back press goes to the shell first; only an unhandled one leaves the activity.</summary>
        public override void OnBackPressed()
        {
            var window = Microsoft.Maui.Controls.Application.Current?.Windows.Count > 0 ? Microsoft.Maui.Controls.Application.Current.Windows[0] : null;
            if (window?.Page is Microsoft.Maui.Controls.Page page && page.SendBackButtonPressed())
            {
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>The host's way in to the activity's lifecycle, as the OS calls it.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformResume() => OnResume();

        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    public static class PlatformExtensions
    {
        internal static Android.App.Activity Activity { get; set; }

        extension(Microsoft.Maui.ApplicationModel.Platform)
        {
            /// <summary>The activity shown in front.</summary>
            public static Android.App.Activity CurrentActivity => Activity;
        }

        extension(IElementHandler handler)
        {
            /// <summary>The context a handler's platform view is made in: the current activity.</summary>
            public Context Context => (Context)Activity ?? Android.App.Application.Context;
        }
    }
}

namespace Microsoft.Maui.Authentication
{
    /// <summary>Receives the sign-in provider's redirect to the app.</summary>
    public abstract class WebAuthenticatorCallbackActivity : Android.App.Activity
    {
    }
}

namespace Xamarin.Android.Net
{
    using System.Net.Http;
    using Javax.Net.Ssl;

    /// <summary>Android's HTTP handler, here the ordinary managed one.</summary>
    public class AndroidMessageHandler : HttpClientHandler
    {
        protected virtual IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection) => null;
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>Base of a library's generated resource ids.</summary>
    public class Resource
    {
    }

    /// <summary>Base of the app's generated resource ids.</summary>
    public class ResourceConstant
    {
    }
}
