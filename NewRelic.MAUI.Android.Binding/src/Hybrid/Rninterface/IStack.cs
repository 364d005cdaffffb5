/*
 * Exposes a Java stack interface to .NET and supplies the invoker class that calls it through JNI.
 * When .NET code holds an `IStackInvoker` around a Java object, each member finds its Java method
 * ID once per instance and then calls it on `Handle`. It converts the returned string, boolean or
 * array into managed values. In the other direction, the static `Get...Handler` methods build and
 * cache delegates to the `n_` callbacks, which Java uses to reach a managed implementation of the
 * interface. The runtime class of the wrapped object is held as a global reference from
 * construction until `Dispose`.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Newrelic.Agent.Android.Hybrid.Rninterface {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']"
	[Register ("com/newrelic/agent/android/hybrid/rninterface/IStack", "", "Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackInvoker")]
	public interface IStack : IJavaObject {
		/// <summary>
		/// The `Register` attribute binds this getter to the Java `getId` method, whose signature
		/// returns a String. It also names `GetGetIdHandler` on the invoker as the connector for
		/// Java calls into a managed implementation.
		/// </summary>
		public string? Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']/method[@name='getId' and count(parameter)=0]"
			[Register ("getId", "()Ljava/lang/String;", "GetGetIdHandler:Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackInvoker, NewRelic.MAUI.Android.Binding")] get;
		}

		/// <summary>
		/// Bound to the Java `isThrowingThread` method; the `()Z` signature means it takes no
		/// arguments and returns a Java boolean.
		/// </summary>
		public bool IsThrowingThread {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']/method[@name='isThrowingThread' and count(parameter)=0]"
			[Register ("isThrowingThread", "()Z", "GetIsThrowingThreadHandler:Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackInvoker, NewRelic.MAUI.Android.Binding")] get;
		}

		/// <summary>
		/// Bound to `getStackFrames`, which returns a Java array of `IStackFrame`; the array itself
		/// may be null.
		/// </summary>
		[Register ("getStackFrames", "()[Lcom/newrelic/agent/android/hybrid/rninterface/IStackFrame;", "GetGetStackFramesHandler:Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackInvoker, NewRelic.MAUI.Android.Binding")]
		public global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame []? GetStackFrames ();
	}

	/// <summary>
	/// `DoNotGenerateAcw=true` means no Java-side wrapper class is produced for this type. It
	/// serves only as a managed proxy for Java objects that already implement the interface.
	/// </summary>
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/rninterface/IStack", DoNotGenerateAcw=true)]
	internal class IStackInvoker : global::Java.Lang.Object, global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack {

		/// <summary>
		/// Global reference to the runtime class of the wrapped object, taken in the constructor.
		/// Method IDs are looked up against it, so they resolve on the implementing class rather
		/// than on the interface. `Dispose` releases it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Class handle of the interface itself, taken from `_members`; `Validate` uses it to check
		/// that a handle implements the interface.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the per-instance runtime class, not the shared interface class that
		/// `java_class_ref` holds.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a raw JNI handle as `IStack`; `transfer` states whether the wrapper takes
		/// ownership of the reference it is given.
		/// </summary>
		public static new global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor's base-call argument, so an object that does not implement
		/// the interface throws `InvalidCastException` before any wrapper takes the handle. The
		/// message names the object's actual Java class and the expected interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.newrelic.agent.android.hybrid.rninterface.IStack"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference only if one is held, then zeroes it, so a repeated
		/// `Dispose` does not delete it twice; base cleanup runs last.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IStackInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// `GetObjectClass` returns a local reference. It is promoted to a global one so it
			// stays valid past the current JNI frame, and the local reference is freed right away.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The connector delegate is static and shared by all instances, while the method ID below
		/// is cached per instance because each instance's `class_ref` may differ.
		/// </summary>
		static Delegate? cb_getId;
		IntPtr id_getId;
		public string? Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']/method[@name='getId' and count(parameter)=0]"
			get {
				// A zero ID means the lookup has not happened yet; later calls reuse the cached
				// ID.
				if (id_getId == IntPtr.Zero)
					id_getId = JNIEnv.GetMethodID (class_ref, "getId", "()Ljava/lang/String;");
				// `TransferLocalRef` lets `GetString` release the local string reference that
				// `CallObjectMethod` returned.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getId), JniHandleOwnership.TransferLocalRef);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The code path is never taken.")]
		static Delegate GetGetIdHandler ()
		{
			if (cb_getId == null)
				cb_getId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetId);
			return cb_getId;
		}

		/// <summary>
		/// Runs when Java calls `getId` on a managed implementation. `DoNotTransfer` is used
		/// because the JNI caller keeps ownership of `native__this`. The managed `Id` is returned
		/// to Java as a new Java string.
		/// </summary>
		static IntPtr n_GetId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Id);
		}
		static Delegate? cb_isThrowingThread;
		IntPtr id_isThrowingThread;
		public bool IsThrowingThread {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']/method[@name='isThrowingThread' and count(parameter)=0]"
			get {
				if (id_isThrowingThread == IntPtr.Zero)
					id_isThrowingThread = JNIEnv.GetMethodID (class_ref, "isThrowingThread", "()Z");
				// Calls the Java boolean method directly on the wrapped object, using the ID
				// cached above.
				return JNIEnv.CallBooleanMethod (Handle, id_isThrowingThread);
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The code path is never taken.")]
		static Delegate GetIsThrowingThreadHandler ()
		{
			if (cb_isThrowingThread == null)
				cb_isThrowingThread = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsThrowingThread);
			return cb_isThrowingThread;
		}

		/// <summary>
		/// Java-to-managed path for `isThrowingThread`: it resolves the managed peer and returns
		/// its property value unchanged.
		/// </summary>
		static bool n_IsThrowingThread (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsThrowingThread;
		}
		static Delegate? cb_getStackFrames;
		IntPtr id_getStackFrames;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStack']/method[@name='getStackFrames' and count(parameter)=0]"
		public global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame? []? GetStackFrames ()
		{
			if (id_getStackFrames == IntPtr.Zero)
				id_getStackFrames = JNIEnv.GetMethodID (class_ref, "getStackFrames", "()[Lcom/newrelic/agent/android/hybrid/rninterface/IStackFrame;");
			// `GetArray` turns the returned Java array into a managed array with elements typed as
			// `IStackFrame`, and consumes the local reference.
			return (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame?[]?) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_getStackFrames), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame));
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "The code path is never taken.")]
		static Delegate GetGetStackFramesHandler ()
		{
			if (cb_getStackFrames == null)
				cb_getStackFrames = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetStackFrames);
			return cb_getStackFrames;
		}

		static IntPtr n_GetStackFrames (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed frame array from the implementation into a new Java array of
			// `IStackFrame` for the Java caller.
			return JNIEnv.NewArray<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (__this.GetStackFrames ());
		}

		/// <summary>
		/// Shared JNI binding for the interface's Java type name. It supplies `java_class_ref`,
		/// `ThresholdType` and `JniPeerMembers` for every instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/newrelic/agent/android/hybrid/rninterface/IStack", typeof (IStackInvoker));
	}

}
#pragma warning restore 1591
