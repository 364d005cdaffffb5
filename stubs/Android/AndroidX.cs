// Stand-in for the Android platform: the AndroidX camera, lifecycle and core members the app
// calls. There is no camera on this machine: a camera provider binds nothing and delivers no frame.
using System;
using System.Collections.Generic;
using Android.Content;
using Java.Util.Concurrent;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Runs commands on the app's main thread.</summary>
        public static IExecutor GetMainExecutor(Context context) => new MainExecutor();

        private sealed class MainExecutor : IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(command.Run);
        }
    }
}

namespace AndroidX.Camera.Core
{
    public interface ICamera : IDisposable
    {
    }

    public abstract class UseCase : Java.Lang.Object
    {
    }

    public sealed class CameraSelector : Java.Lang.Object
    {
        private CameraSelector() { }

        public static CameraSelector DefaultBackCamera { get; } = new();

        public static CameraSelector DefaultFrontCamera { get; } = new();
    }

    public interface IImageProxy
    {
        int Width { get; }

        int Height { get; }

        IPlaneProxy[] GetPlanes();

        void Close();
    }

    public interface IPlaneProxy
    {
        Java.Nio.ByteBuffer Buffer { get; }

        int RowStride { get; }
    }

    public sealed class Preview : UseCase
    {
        public interface ISurfaceProvider
        {
        }

        public ISurfaceProvider SurfaceProvider { get; private set; }

        public void SetSurfaceProvider(ISurfaceProvider surfaceProvider) => SurfaceProvider = surfaceProvider;

        public sealed class Builder
        {
            public Preview Build() => new();
        }
    }

    public sealed class ImageAnalysis : UseCase
    {
        public const int StrategyKeepOnlyLatest = 0;

        public interface IAnalyzer
        {
            void Analyze(IImageProxy image);
        }

        public IExecutor Executor { get; private set; }

        public IAnalyzer Analyzer { get; private set; }

        public void SetAnalyzer(IExecutor executor, IAnalyzer analyzer) => (Executor, Analyzer) = (executor, analyzer);

        public sealed class Builder
        {
            /// <summary>
            /// Both setters here ignore their argument, whereas CameraX's builder applies the
            /// resolution and the backpressure strategy to the use case it builds.
            /// </summary>
            public Builder SetDefaultResolution(Android.Util.Size size) => this;

            public Builder SetBackpressureStrategy(int strategy) => this;

            public ImageAnalysis Build() => new();
        }
    }
}

namespace AndroidX.Camera.Lifecycle
{
    using AndroidX.Camera.Core;
    using Google.Common.Util.Concurrent;

    /// <summary>A device without cameras: nothing can be bound.</summary>
    public sealed class ProcessCameraProvider : Java.Lang.Object
    {
        public static IListenableFuture GetInstance(Context context) => new ListenableFuture(new ProcessCameraProvider());

        /// <summary>
        /// This stub always returns false, whereas CameraX reports whether the device has a camera
        /// that matches the selector.
        /// </summary>
        public bool HasCamera(CameraSelector cameraSelector) => false;

        /// <summary>
        /// This stub always throws, whereas CameraX binds the use cases to the owner's lifecycle
        /// and returns the camera.
        /// </summary>
        public ICamera BindToLifecycle(AndroidX.Lifecycle.ILifecycleOwner lifecycleOwner, CameraSelector cameraSelector, params UseCase[] useCases)
            => throw new InvalidOperationException("No camera on this device");

        public void UnbindAll() { }
    }
}

namespace AndroidX.Camera.View
{
    public class PreviewView : Java.Lang.Object
    {
        public PreviewView(Context context) { }

        /// <summary>
        /// This stub always returns null, unlike CameraX's PreviewView, which supplies its own
        /// surface provider.
        /// </summary>
        public AndroidX.Camera.Core.Preview.ISurfaceProvider SurfaceProvider { get; } = null;
    }
}

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture
    {
        void AddListener(Java.Lang.IRunnable listener, IExecutor executor);

        Java.Lang.Object Get();
    }

    /// <summary>A future that is already done.</summary>
    internal sealed class ListenableFuture(Java.Lang.Object value) : IListenableFuture
    {
        public void AddListener(Java.Lang.IRunnable listener, IExecutor executor) => executor.Execute(listener);

        public Java.Lang.Object Get() => value;
    }
}
