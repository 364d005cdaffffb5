// Working replacement of the Mopups package (not served by any registry here): popup pages pushed
// and popped over MAUI's own modal navigation.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Nothing to set up: popups use the window's modal stack.</summary>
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

        private static INavigation Navigation => Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;

        public Task PushAsync(PopupPage page, bool animate = true) => MainThreadInvoke(async () =>
        {
            lock (_stack)
            {
                _stack.Add(page);
            }

            if (Navigation is { } navigation)
            {
                await navigation.PushModalAsync(page, animate);
            }
        });

        public Task PopAsync(bool animate = true) => MainThreadInvoke(async () =>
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

            var navigation = Navigation;
            if (navigation != null && navigation.ModalStack.LastOrDefault() == page)
            {
                await navigation.PopModalAsync(animate);
            }
        });

        private static Task MainThreadInvoke(Func<Task> action) => Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(action);
    }
}
