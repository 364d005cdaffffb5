/*
 * Spins the sync button continuously while the bound view model reports that it is syncing, and
 * stops it otherwise. Whenever the binding context becomes that view model type, the control
 * detaches from the previous one and subscribes to the new one. A separate bindable flag shows or
 * hides the sync id label.
 */
using System.ComponentModel;
using AccessControl.ViewModels.Scan;

namespace AccessControl.Maui.UI.Controls;

public partial class SyncPanel : ContentView
{
    Animation _rotation;
    SyncPanelViewModel _viewModel;

    public SyncPanel()
    {
        InitializeComponent();
    }

    public static readonly BindableProperty ShowSyncIdProperty =
    BindableProperty.Create(nameof(ShowSyncId), typeof(bool), typeof(SyncPanel), default(bool), propertyChanged: OnShowSyncIdChanged);
    public bool ShowSyncId
    {
        get => (bool)GetValue(ShowSyncIdProperty);
        set => SetValue(ShowSyncIdProperty, value);
    }

    static void OnShowSyncIdChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is SyncPanel control)
        {
            control.LabelSyncId.IsVisible = (bool)newValue;
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if (BindingContext is SyncPanelViewModel vm)
        {
            // Unsubscribing first stops a replaced view model from still driving this control.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _viewModel = vm;
            // A new 0 to 360 degree animation is built for each view model.
            _rotation = new Animation(v => SyncButton.Rotation = v, 0, 360, Easing.Linear);

            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SyncPanelViewModel.IsSyncing))
        {
            // PropertyChanged can be raised on any thread, so the animation calls are marshalled
            // through the dispatcher.
            this.Dispatcher.Dispatch(() =>
            {
                if (_viewModel.IsSyncing)
                {
                    // Frames run every 16 ms and each turn takes 1000 ms. The repeat callback
                    // returns true, so the animation loops, and the finished callback resets the
                    // rotation to 0.
                    _rotation.Commit(this, "rotate", 16, 1000, Easing.Linear, (v, c) => SyncButton.Rotation = 0, () => true);
                }
                else
                {
                    this.AbortAnimation("rotate");
                }
            });
        }
    }
}
