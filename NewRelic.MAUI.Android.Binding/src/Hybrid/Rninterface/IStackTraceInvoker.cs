/*
 * Wraps a Java object that implements IStackTrace so managed code can read its identifiers, fatal
 * flag, custom attributes, linked IStackTraceException and IStack array through JNI. As with the
 * other invokers, the constructor validates the handle, keeps a global reference to the object's
 * runtime class, and getters cache method IDs against it on first call. Results are converted by
 * kind: strings through GetString, the Map into a JavaDictionary, the exception into its invoker
 * through GetObject, and the array through GetArray. The n_ callbacks do the reverse for Java
 * callers, turning each managed value back into a JNI handle.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Newrelic.Agent.Android.Hybrid.Rninterface {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStackTrace']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/rninterface/IStackTrace", DoNotGenerateAcw=true)]
	internal class IStackTraceInvoker : global::Java.Lang.Object, IStackTrace {

		/// <summary>
		/// Interface class handle taken from _members; used only to test incoming handles in
		/// Validate.
		/// </summary>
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

		/// <summary>
		/// Owned global reference to the wrapped object's concrete class. It is released and zeroed
		/// in Dispose.
		/// </summary>
		IntPtr class_ref;

		public static new IStackTrace GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IStackTrace> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Validation happens inside the base constructor call, so a mismatched handle is never
			// wrapped.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.newrelic.agent.android.hybrid.rninterface.IStackTrace"));
			}

			return handle;
		}

		/// <summary>
		/// The zero check and reset keep repeated Dispose calls from deleting the same global
		/// reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// The local class reference is promoted to global, then freed, so only the global one
		/// remains held by this instance.
		/// </summary>
		public IStackTraceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}


		static Delegate cb_getBuildId;
		static Delegate GetGetBuildIdHandler ()
		{
			if (cb_getBuildId == null)
				cb_getBuildId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBuildId);
			return cb_getBuildId;
		}

		/// <summary>
		/// Called from Java: resolves native__this to its managed IStackTrace without taking
		/// ownership and returns BuildId as a new Java string.
		/// </summary>
		static IntPtr n_GetBuildId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.BuildId);
		}

		IntPtr id_getBuildId;
		public unsafe string BuildId {
			get {
				if (id_getBuildId == IntPtr.Zero)
					id_getBuildId = JNIEnv.GetMethodID (class_ref, "getBuildId", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getBuildId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getCustomAttributes;
		static Delegate GetGetCustomAttributesHandler ()
		{
			if (cb_getCustomAttributes == null)
				cb_getCustomAttributes = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCustomAttributes);
			return cb_getCustomAttributes;
		}

		/// <summary>
		/// Converts the managed dictionary into a local JNI handle to a Java Map for the Java
		/// caller.
		/// </summary>
		static IntPtr n_GetCustomAttributes (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (__this.CustomAttributes);
		}

		IntPtr id_getCustomAttributes;
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> CustomAttributes {
			get {
				if (id_getCustomAttributes == IntPtr.Zero)
					id_getCustomAttributes = JNIEnv.GetMethodID (class_ref, "getCustomAttributes", "()Ljava/util/Map;");
				// The Java Map is exposed as an IDictionary<string, Java.Lang.Object>;
				// TransferLocalRef passes ownership of the returned local reference to that
				// wrapper.
				return JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getCustomAttributes), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_isFatal;
		static Delegate GetIsFatalHandler ()
		{
			if (cb_isFatal == null)
				cb_isFatal = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsFatal);
			return cb_isFatal;
		}

		static bool n_IsFatal (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsFatal;
		}

		IntPtr id_isFatal;
		public unsafe bool IsFatal {
			get {
				// Signature "()Z" is a no-argument method returning a Java boolean, read with
				// CallBooleanMethod.
				if (id_isFatal == IntPtr.Zero)
					id_isFatal = JNIEnv.GetMethodID (class_ref, "isFatal", "()Z");
				return JNIEnv.CallBooleanMethod  (Handle, id_isFatal);
			}
		}

		static Delegate cb_getStackId;
		static Delegate GetGetStackIdHandler ()
		{
			if (cb_getStackId == null)
				cb_getStackId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStackId);
			return cb_getStackId;
		}

		static IntPtr n_GetStackId (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.StackId);
		}

		IntPtr id_getStackId;
		public unsafe string StackId {
			get {
				// Same lazy lookup as the other string getters: the ID is resolved once per
				// instance against class_ref.
				if (id_getStackId == IntPtr.Zero)
					id_getStackId = JNIEnv.GetMethodID (class_ref, "getStackId", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getStackId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getStackTraceException;
		static Delegate GetGetStackTraceExceptionHandler ()
		{
			if (cb_getStackTraceException == null)
				cb_getStackTraceException = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStackTraceException);
			return cb_getStackTraceException;
		}

		static IntPtr n_GetStackTraceException (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Passes the nested exception object back to Java as a local JNI handle.
			return JNIEnv.ToLocalJniHandle (__this.StackTraceException);
		}

		IntPtr id_getStackTraceException;
		public unsafe global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException StackTraceException {
			get {
				if (id_getStackTraceException == IntPtr.Zero)
					id_getStackTraceException = JNIEnv.GetMethodID (class_ref, "getStackTraceException", "()Lcom/newrelic/agent/android/hybrid/rninterface/IStackTraceException;");
				// GetObject takes over the returned local reference and yields the managed
				// IStackTraceException for it, so no string conversion is involved here.
				return global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException> (JNIEnv.CallObjectMethod  (Handle, id_getStackTraceException), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getStackType;
		static Delegate GetGetStackTypeHandler ()
		{
			if (cb_getStackType == null)
				cb_getStackType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStackType);
			return cb_getStackType;
		}

		static IntPtr n_GetStackType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// StackType is returned to Java as a new string, as with the other text fields.
			return JNIEnv.NewString (__this.StackType);
		}

		IntPtr id_getStackType;
		public unsafe string StackType {
			get {
				if (id_getStackType == IntPtr.Zero)
					id_getStackType = JNIEnv.GetMethodID (class_ref, "getStackType", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getStackType), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getStacks;
		static Delegate GetGetStacksHandler ()
		{
			if (cb_getStacks == null)
				cb_getStacks = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetStacks);
			return cb_getStacks;
		}

		static IntPtr n_GetStacks (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewArray converts the managed IStack array into a Java array handle for the caller.
			return JNIEnv.NewArray (__this.GetStacks ());
		}

		IntPtr id_getStacks;
		/// <summary>
		/// A method rather than a property; its JNI signature returns an array of the Java IStack
		/// interface type.
		/// </summary>
		public unsafe global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack[] GetStacks ()
		{
			if (id_getStacks == IntPtr.Zero)
				id_getStacks = JNIEnv.GetMethodID (class_ref, "getStacks", "()[Lcom/newrelic/agent/android/hybrid/rninterface/IStack;");
			// GetArray converts the returned Java array into a managed array of IStack, taking
			// ownership of the local reference; the cast matches the element type passed in.
			return (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getStacks), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack));
		}

		/// <summary>
		/// Binds this invoker to the Java IStackTrace interface by JNI name; the class handle and
		/// managed peer type are read from here.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/newrelic/agent/android/hybrid/rninterface/IStackTrace", typeof (IStackTraceInvoker));
	}
}
