// Working replacement of the Mopups package (not served by any registry here): popup pages kept on
// their own stack over the window, outside the shell's navigation, and sent their appearing and
// disappearing.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to set up: popups keep their own stack.</summary>
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
    }
}

namespace Mopups.Pages
{
    /// <summary>A page shown over the current one.</summary>
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public bool BackgroundInputTransparent { get; set; }
    }
}

namespace Mopups.Interfaces
{
    using Mopups.Pages;

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Mopups.Services
{
    using Mopups.Interfaces;
    using Mopups.Pages;

    public sealed class MopupService : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new();

        public static IPopupNavigation Instance { get; } = new MopupService();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_stack)
                {
                    return _stack.ToList();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true) => MainThreadInvoke(() =>
        {
            lock (_stack)
            {
                _stack.Add(page);
            }

            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => MainThreadInvoke(() =>
        {
            PopupPage page;
            lock (_stack)
            {
                if (_stack.Count == 0)
                {
                    return;
                }

                page = _stack[^1];
                _stack.RemoveAt(_stack.Count - 1);
            }

            page.SendDisappearing();
        });

        private static Task MainThreadInvoke(Action action) => Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(action);
    }
}
