/*
 * Wraps a Java object that implements IStackTraceException so managed code can read its Cause and
 * ExceptionName strings through JNI. The constructor validates the handle and holds a global
 * reference to its runtime class, and Dispose releases it. Getters resolve their method IDs
 * against that class on first use. The static n_ callbacks turn a Java reference back into the
 * managed object and return its strings as new Java strings.
 */
using System;
using Android.Runtime;

namespace Com.Newrelic.Agent.Android.Hybrid.Rninterface {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStackTraceException']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/rninterface/IStackTraceException", DoNotGenerateAcw=true)]
	internal class IStackTraceExceptionInvoker : global::Java.Lang.Object, IStackTraceException {

		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		public static new IStackTraceException GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IStackTraceException> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Fails with InvalidCastException before the base constructor stores the handle, if
			// the object does not implement the interface.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.newrelic.agent.android.hybrid.rninterface.IStackTraceException"));
			}

			return handle;
		}

		/// <summary>
		/// The global reference is deleted at most once because the field is zeroed right after.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// The runtime class is kept as a global reference because the local one from
		/// GetObjectClass ends with the current JNI frame.
		/// </summary>
		public IStackTraceExceptionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}


		static Delegate cb_getCause;
		static Delegate GetGetCauseHandler ()
		{
			if (cb_getCause == null)
				cb_getCause = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCause);
			return cb_getCause;
		}

		/// <summary>
		/// Reads Cause from the managed implementation found for native__this, without taking
		/// ownership of that reference.
		/// </summary>
		static IntPtr n_GetCause (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Cause);
		}

		IntPtr id_getCause;
		public unsafe string Cause {
			get {
				// Looked up once per instance. The signature "()Ljava/lang/String;" means getCause
				// here returns a String rather than an object, so the result goes through
				// GetString.
				if (id_getCause == IntPtr.Zero)
					id_getCause = JNIEnv.GetMethodID (class_ref, "getCause", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getCause), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getExceptionName;
		static Delegate GetGetExceptionNameHandler ()
		{
			if (cb_getExceptionName == null)
				cb_getExceptionName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetExceptionName);
			return cb_getExceptionName;
		}

		static IntPtr n_GetExceptionName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ExceptionName);
		}

		IntPtr id_getExceptionName;
		public unsafe string ExceptionName {
			get {
				if (id_getExceptionName == IntPtr.Zero)
					id_getExceptionName = JNIEnv.GetMethodID (class_ref, "getExceptionName", "()Ljava/lang/String;");
				// TransferLocalRef hands the returned local reference to GetString, which releases
				// it after conversion.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getExceptionName), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// JNI type name of the interface; Validate's check and ThresholdType both come from it.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/newrelic/agent/android/hybrid/rninterface/IStackTraceException", typeof (IStackTraceExceptionInvoker));
	}
}
