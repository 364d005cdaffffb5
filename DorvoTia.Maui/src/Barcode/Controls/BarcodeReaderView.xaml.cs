/*
 * Hosts a camera view and turns its frames into barcode notifications. While active, each
 * FrameReady event is decoded by a ZXing-based reader set up for a single result with
 * auto-rotation, and frames with no result are dropped. For the rest, the first result's value is
 * raised through BarcodeDetected and then passed to BarcodeDetectedCommand. IsActive attaches or
 * detaches that subscription, and UseFrontCamera switches the camera view between front and rear.
 */
using System.Reactive.Linq;
using DorvoTia.Maui.Camera.Controls;

namespace DorvoTia.Maui.Barcode.Controls;

public partial class BarcodeReaderView : ContentView
{
    public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
        nameof(IsActive),
        typeof(bool),
        typeof(BarcodeReaderView),
        true,
        BindingMode.OneWay,
        propertyChanged: OnIsActiveChanged);

    public static readonly BindableProperty UseFrontCameraProperty = BindableProperty.Create(
        nameof(UseFrontCamera),
        typeof(bool),
        typeof(BarcodeReaderView),
        false,
        BindingMode.OneWay,
        propertyChanged: OnUseFrontCameraChanged);

    public static readonly BindableProperty BarcodeDetectedCommandProperty = BindableProperty.Create(
        nameof(BarcodeDetectedCommand),
        typeof(System.Windows.Input.ICommand),
        typeof(BarcodeReaderView),
        null,
        BindingMode.OneWay);

    private IDisposable? _frameObserver;
    private readonly IBarcodeReader? _barcodeReader;

    public BarcodeReaderView()
    {
        this.InitializeComponent();

        _barcodeReader = new ZXingBarcodeReader
        {
            Options = new BarcodeReaderOptions()
            {
                AutoRotate = true,
                Multiple = false
            }
        };

        // The property-changed callback does not run for the default value, so the initial
        // subscription is made here when IsActive starts true.
        if (this.IsActive)
            this.AttachBarcodeObserver();
    }

    public bool IsActive
    {
        get => (bool)this.GetValue(IsActiveProperty);
        set => this.SetValue(IsActiveProperty, value);
    }

    public bool UseFrontCamera
    {
        get => (bool)this.GetValue(UseFrontCameraProperty);
        set => this.SetValue(UseFrontCameraProperty, value);
    }

    public event EventHandler<string>? BarcodeDetected;

    public System.Windows.Input.ICommand? BarcodeDetectedCommand
    {
        get => (System.Windows.Input.ICommand?)this.GetValue(BarcodeDetectedCommandProperty);
        set => this.SetValue(BarcodeDetectedCommandProperty, value);
    }

    private static void OnIsActiveChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var bcView = (BarcodeReaderView)bindable;

        if (((bool)newValue))
            bcView.AttachBarcodeObserver();
        else
            bcView.DetachBarcodeObserver();
    }

    private static void OnUseFrontCameraChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var bcView = (BarcodeReaderView)bindable;

        if (bcView.CameraView != null)
        {
            bcView.CameraView.CameraLocation = (bool)newValue ? CameraLocation.Front : CameraLocation.Rear;
        }
    }

    private void AttachBarcodeObserver()
    {
        // Disposing any existing subscription first keeps at most one decoding pipeline per view,
        // even if attach runs twice in a row.
        this.DetachBarcodeObserver();

        // Decoding runs on whichever thread raises FrameReady. ObserveOn moves only the handlers
        // onto the synchronization context current when this method runs, and that context must
        // not be null.
        _frameObserver = Observable.FromEventPattern<CameraViewFrameEventArgs>(this.CameraView, nameof(ICameraView.FrameReady))
                                   .Select(args => _barcodeReader!.Decode(args.EventArgs.Data))
                                   .Where(bc => bc?.Any() == true)
                                   .ObserveOn(SynchronizationContext.Current!)
                                   .Subscribe(bc =>
                                   {
                                       // Only the first decoded result is reported, even if the
                                       // reader returns several.
                                       var detectedCode = bc?.First()!.Value;

                                       BarcodeDetected?.Invoke(this, detectedCode!);
                                       BarcodeDetectedCommand?.Execute(detectedCode);
                                   });
    }

    private void DetachBarcodeObserver()
    {
        // When nothing is attached, this only clears the field.
        _frameObserver?.Dispose();
        _frameObserver = null;
    }
}
