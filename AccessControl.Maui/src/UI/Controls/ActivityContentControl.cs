/*
 * A content view with one bindable boolean, IsLoading, which defaults to false and has no change
 * callback.
 */
namespace AccessControl.Maui.UI.Controls
{
    public class ActivityContentControl : ContentView
    {
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(ActivityContentControl), default(bool));

        public bool IsLoading
        {
            // The getter and setter use the bindable property store, so XAML bindings see every
            // change.
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);

        }
    }
}
