/*
 * MAUI control that exposes IsOn and CameraLocation as two-way bindable properties; the platform
 * handler reacts to both. It re-raises the handler's frames as its own FrameReady event, with the
 * view as the sender.
 */
using Microsoft.Maui.Controls;

namespace DorvoTia.Maui.Camera.Controls
{
	/// <summary>
	/// By default the camera is on and uses the rear location.
	/// </summary>
	public class CameraView(): View, ICameraView
    {
        /// <summary>
        /// Event invoked when on frame was captured
        /// </summary>
        public event EventHandler<CameraViewFrameEventArgs>? FrameReady;

        /// <summary>
        /// Camera enabled/disabled property
        /// </summary>
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(
            nameof(IsOn),
            typeof(bool),
            typeof(CameraView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Camera location property
        /// </summary>
        public static readonly BindableProperty CameraLocationProperty = BindableProperty.Create(
            nameof(CameraLocation),
            typeof(CameraLocation),
            typeof(CameraView),
            defaultValue: CameraLocation.Rear,
            defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Camera enabled/disabled
        /// </summary>
        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        /// <summary>
        /// The camera used, front or rear
        /// </summary>
        public CameraLocation CameraLocation
        {
            get => (CameraLocation)GetValue(CameraLocationProperty);
            set => SetValue(CameraLocationProperty, value);
        }

        /// <inheritdoc/>
        protected override void OnHandlerChanging(HandlerChangingEventArgs args)
        {
            base.OnHandlerChanging(args);
            // The view subscribes to a new handler and unsubscribes from the old one, so frames
            // flow only from the current handler.
            if (args.NewHandler is CameraViewHandler newHandler)
                newHandler.FrameReady += Handler_FrameReady;

            if (args.OldHandler is CameraViewHandler oldHandler)
                oldHandler.FrameReady -= Handler_FrameReady;
        }

        /// <summary>
        /// Runs on the camera executor thread; subscribers must marshal to the UI thread before
        /// touching views.
        /// </summary>
        void Handler_FrameReady(object? sender, CameraViewFrameEventArgs e) => FrameReady?.Invoke(this, e);
    }
}
