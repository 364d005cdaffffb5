using Mopups.Pages;

namespace AccessControl.Maui.UI.Popups;

/// <summary>
/// Covers the page with a spinner while work runs; it cannot be dismissed by the user.
/// </summary>
public class LoadingPopup : PopupPage
{
    public LoadingPopup()
    {
        CloseWhenBackgroundIsClicked = false;
        BackgroundColor = Color.FromRgba(0, 0, 0, 0x80);
        Content = new ActivityIndicator { IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
    }
}
