/*
 * Connects CameraView to CameraX on Android: it creates a PreviewView, asks for camera permission
 * and gets the ProcessCameraProvider asynchronously. It then binds a preview and an image-analysis
 * use case to the context's lifecycle. Each analyzed frame's first plane is wrapped in a
 * FramePixelBuffer and raised through FrameReady on a dedicated single-thread executor. Changes to
 * IsOn and CameraLocation reach the Update methods through the mapper, which do nothing until the
 * provider exists. A non-null _camera is the only marker that the use cases are bound.
 */
using Android.Util;
using AndroidX.Camera.Core;
using AndroidX.Camera.Lifecycle;
using AndroidX.Camera.View;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Google.Common.Util.Concurrent;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Graphics;
using Java.Util.Concurrent;
using Microsoft.Maui.ApplicationModel;
using EventHandler = System.EventHandler;
using _Size = Microsoft.Maui.Graphics.Size;
using _View = Microsoft.Maui.Controls.View;
using DorvoTia.Maui.Camera.Analysis;
using DorvoTia.Maui.Camera.Controls;

namespace DorvoTia.Maui.Camera;

public class CameraViewHandler : ViewHandler<CameraView, PreviewView>
{
    /// <summary>
    /// Keeps the base ViewMapper entries and routes changes to these two properties to the Update
    /// methods.
    /// </summary>
    public static IPropertyMapper<CameraView, CameraViewHandler> PropertyMapper = new PropertyMapper<CameraView, CameraViewHandler>(ViewHandler.ViewMapper)
    {
        [nameof(CameraView.IsOn)] = MapIsOn,
        [nameof(CameraView.CameraLocation)] = MapCameraLocation
    };

	/// <summary>
	/// This is raised from the camera executor thread, not the UI thread.
	/// </summary>
	public EventHandler<CameraViewFrameEventArgs>? FrameReady;
    private ProcessCameraProvider? _processCameraProvider;
    private ICamera? _camera;
    private Preview? _preview;
    private ImageAnalysis? _imageAnalysis;
    /// <summary>
    /// Created with the provider and shut down in DisconnectHandler, so it exists only while the
    /// handler is connected.
    /// </summary>
    private IExecutorService? _cameraExecutor;

    public static void MapIsOn(CameraViewHandler handler, CameraView cameraView)
    {
        handler.UpdateIsOn();
    }

    public static void MapCameraLocation(CameraViewHandler handler, CameraView cameraView)
    {
        handler.UpdateCameraLocation();
    }

    public CameraViewHandler() : base(PropertyMapper, null)
    {
    }

    /// <summary>
    /// _camera is set only by BindToLifecycle and cleared only in Suspend, so attached implies the
    /// provider is non-null.
    /// </summary>
    bool IsAttached => _camera is not null;

    /// <summary>
    /// While suspended, no rebind happens; the new location is still used on the next Resume
    /// because GetCameraSelector reads VirtualView on every bind.
    /// </summary>
    public void UpdateCameraLocation()
    {
        if (_processCameraProvider is null)
            return;

        if (IsAttached)
        {
            // The old use cases are unbound before new ones are bound with the new selector.
            _processCameraProvider.UnbindAll();
            BindPreview(PlatformView.SurfaceProvider);
        }
    }

    public void UpdateIsOn()
    {
        if (_processCameraProvider is null)
            return;

        // The ConnectHandler listener checks IsOn itself, so changes made before the provider
        // arrives are not lost.
        if (VirtualView.IsOn)
            Resume();
        else
            Suspend();
    }

    protected override PreviewView CreatePlatformView() =>
        new PreviewView(this.Context.ApplicationContext);

    /// <summary>
    /// If permission is denied, no provider is ever set, and every Update method stays a no-op.
    /// </summary>
    protected override async void ConnectHandler(PreviewView platformView)
    {
        base.ConnectHandler(platformView);
        if (await Permissions.RequestAsync<Permissions.Camera>() == PermissionStatus.Granted)
        {
            var cameraProviderCallback = ProcessCameraProvider.GetInstance(this.Context.ApplicationContext);
            // The listener runs on the main executor after the future completes, so Get does not
            // block. The provider and executor are assigned before BindPreview needs them.
            cameraProviderCallback.AddListener(new Java.Lang.Runnable(() =>
            {
                _processCameraProvider = (ProcessCameraProvider)cameraProviderCallback.Get();
                _cameraExecutor = Executors.NewSingleThreadExecutor();
                if (VirtualView.IsOn)
                    BindPreview(platformView.SurfaceProvider);
            }), ContextCompat.GetMainExecutor(this.Context.ApplicationContext));
        }
    }

    protected override void DisconnectHandler(PreviewView platformView)
    {
        // Unbinding first stops analysis before the executor it runs on is shut down.
        Suspend();
        _cameraExecutor?.Shutdown();
        _cameraExecutor = null;
        platformView.Dispose();
        base.DisconnectHandler(platformView);
    }

    void Suspend()
    {
        if (IsAttached)
        {
            _processCameraProvider.UnbindAll();
            _preview?.Dispose();
            _camera?.Dispose();
            _imageAnalysis?.Dispose();
            _camera = null;
            _preview = null;
            _imageAnalysis = null;
        }
    }

    void Resume()
    {
        if (!IsAttached)
        {
            BindPreview(PlatformView.SurfaceProvider);
        }
    }

    /// <summary>
    /// Binding happens only when the context is a lifecycle owner and the provider is ready;
    /// otherwise nothing is bound and the handler stays unattached.
    /// </summary>
    void BindPreview(Preview.ISurfaceProvider? surfaceProvider)
    {
        if (this.Context is ILifecycleOwner lifecycleOwner && _processCameraProvider is not null)
        {
            _preview = new Preview.Builder()
                .Build();
            _preview.SetSurfaceProvider(surfaceProvider);
            // With keep-only-latest, frames that arrive while the analyzer is busy are dropped
            // instead of queued; 640x480 is only the requested default resolution.
            _imageAnalysis = new ImageAnalysis.Builder()
                .SetDefaultResolution(new Android.Util.Size(640, 480))
                .SetBackpressureStrategy(ImageAnalysis.StrategyKeepOnlyLatest)
                .Build();
            _imageAnalysis.SetAnalyzer(
                _cameraExecutor!,
                new FrameAnalyzer((buffer, size, rowStride) =>
                    FrameReady?.Invoke(this, new CameraViewFrameEventArgs(new FramePixelBuffer()
                    {
                        Data = buffer,
                        Size = size,
                        RowStride = rowStride
                    })))
            );
            _camera = _processCameraProvider.BindToLifecycle(lifecycleOwner, GetCameraSelector(), _preview, _imageAnalysis);
        }
    }

	/// <summary>
	/// Falls back to the back camera when the requested one is missing. For example, Front on a
	/// device without a front camera gives DefaultBackCamera.
	/// </summary>
	CameraSelector GetCameraSelector()
	{
		CameraLocation cameraLocation = VirtualView.CameraLocation;

		CameraSelector? cameraSelector;
        if (cameraLocation == CameraLocation.Rear
             && _processCameraProvider!.HasCamera(CameraSelector.DefaultBackCamera))
        {
            cameraSelector = CameraSelector.DefaultBackCamera;
        }
        else if (cameraLocation == CameraLocation.Front
                 && _processCameraProvider!.HasCamera(CameraSelector.DefaultFrontCamera))
        {
            cameraSelector = CameraSelector.DefaultFrontCamera;
        }
        else
        {
            cameraSelector = CameraSelector.DefaultBackCamera;
        }
        if (cameraSelector is null)
        {
            throw new Exception("Camera not found");
        }
        return cameraSelector;
    }
}

/// <summary>
/// Passes only plane 0, which is the luminance plane in CameraX's default YUV analysis format,
/// together with its row stride. The image is closed after the callback returns, so subscribers
/// must finish reading the buffer synchronously.
/// </summary>
class FrameAnalyzer(Action<Java.Nio.ByteBuffer, _Size, int> callback) : Java.Lang.Object, ImageAnalysis.IAnalyzer
{
    readonly Action<Java.Nio.ByteBuffer, _Size, int> _frameCallback = callback;

    public void Analyze(IImageProxy image)
    {
        var plane = image.GetPlanes()[0];
        var size = new _Size(image.Width, image.Height);
        _frameCallback?.Invoke(plane.Buffer!, size, plane.RowStride);
        image.Close();
    }
}
