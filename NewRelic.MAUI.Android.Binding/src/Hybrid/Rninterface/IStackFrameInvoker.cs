/*
 * Wraps a Java object that implements the IStackFrame interface so managed code can read one
 * frame's text and number fields through JNI. The constructor checks the handle's type, then keeps
 * a global reference to the object's runtime class. Each property getter looks up its Java method
 * ID against that class on first use, calls the method and converts the result. The static n_
 * callbacks work the other way: given a Java reference, they find the managed IStackFrame behind
 * it and return the matching value to Java. Each callback is wrapped in a delegate that is built
 * once and cached.
 */
using System;
using Android.Runtime;

namespace Com.Newrelic.Agent.Android.Hybrid.Rninterface {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.newrelic.agent.android.hybrid.rninterface']/interface[@name='IStackFrame']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/rninterface/IStackFrame", DoNotGenerateAcw=true)]
	internal class IStackFrameInvoker : global::Java.Lang.Object, IStackFrame {

		/// <summary>
		/// Handle of the interface class itself, resolved through _members by its JNI name.
		/// Validate tests incoming objects against it. This differs from class_ref, which is the
		/// runtime class of one wrapped object.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Both overrides report to the Java.Lang.Object base: the wrapped object's concrete class
		/// and this invoker's managed type from _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference owned by this instance. It is set in the constructor, released in
		/// Dispose, and every method ID below is looked up against it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Hides the inherited GetObject so callers get an IStackFrame; transfer states whether the
		/// caller's reference to handle is taken over.
		/// </summary>
		public static new IStackFrame GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IStackFrame> (handle, transfer);
		}

		/// <summary>
		/// Runs in the base constructor's argument list, so a handle of the wrong Java type throws
		/// InvalidCastException before the base class wraps it. The message names the object's
		/// actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.newrelic.agent.android.hybrid.rninterface.IStackFrame"));
			}

			return handle;
		}

		/// <summary>
		/// Deletes the global class reference only if one is held. It then zeroes the field so a
		/// second Dispose does not delete it again, and only after that does base disposal run.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference that is valid only for the current JNI frame.
		/// It is promoted to a global reference so it outlives this call, then the local one is
		/// deleted to free its slot.
		/// </summary>
		public IStackFrameInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}


		/// <summary>
		/// Null until GetGetClassNameHandler is first called; after that the same delegate is
		/// returned.
		/// </summary>
		static Delegate cb_getClassName;
		static Delegate GetGetClassNameHandler ()
		{
			if (cb_getClassName == null)
				cb_getClassName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetClassName);
			return cb_getClassName;
		}

		/// <summary>
		/// Called from Java: finds the managed object for native__this without taking ownership of
		/// that reference, reads ClassName and returns it as a new Java string.
		/// </summary>
		static IntPtr n_GetClassName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.ClassName);
		}

		/// <summary>
		/// Per-instance cache of the getClassName method ID; zero means not yet looked up.
		/// </summary>
		IntPtr id_getClassName;
		public unsafe string ClassName {
			get {
				if (id_getClassName == IntPtr.Zero)
					id_getClassName = JNIEnv.GetMethodID (class_ref, "getClassName", "()Ljava/lang/String;");
				// TransferLocalRef lets GetString release the returned local reference after
				// converting it, so repeated reads do not pile up local references.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getClassName), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getColumnNumber;
		static Delegate GetGetColumnNumberHandler ()
		{
			if (cb_getColumnNumber == null)
				cb_getColumnNumber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetColumnNumber);
			return cb_getColumnNumber;
		}

		/// <summary>
		/// The int crosses JNI as is, so no string or handle conversion is needed, unlike the
		/// string callbacks.
		/// </summary>
		static int n_GetColumnNumber (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.ColumnNumber;
		}

		IntPtr id_getColumnNumber;
		public unsafe int ColumnNumber {
			get {
				// Signature "()I" means no arguments and a Java int result, which is why
				// CallIntMethod reads it.
				if (id_getColumnNumber == IntPtr.Zero)
					id_getColumnNumber = JNIEnv.GetMethodID (class_ref, "getColumnNumber", "()I");
				return JNIEnv.CallIntMethod  (Handle, id_getColumnNumber);
			}
		}

		static Delegate cb_getFileName;
		static Delegate GetGetFileNameHandler ()
		{
			if (cb_getFileName == null)
				cb_getFileName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFileName);
			return cb_getFileName;
		}

		static IntPtr n_GetFileName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.FileName);
		}

		IntPtr id_getFileName;
		public unsafe string FileName {
			get {
				if (id_getFileName == IntPtr.Zero)
					id_getFileName = JNIEnv.GetMethodID (class_ref, "getFileName", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getFileName), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getLineNumber;
		static Delegate GetGetLineNumberHandler ()
		{
			if (cb_getLineNumber == null)
				cb_getLineNumber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetLineNumber);
			return cb_getLineNumber;
		}

		/// <summary>
		/// Same pattern as n_GetColumnNumber: the Java int is passed back unchanged.
		/// </summary>
		static int n_GetLineNumber (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LineNumber;
		}

		IntPtr id_getLineNumber;
		public unsafe int LineNumber {
			get {
				if (id_getLineNumber == IntPtr.Zero)
					id_getLineNumber = JNIEnv.GetMethodID (class_ref, "getLineNumber", "()I");
				return JNIEnv.CallIntMethod  (Handle, id_getLineNumber);
			}
		}

		static Delegate cb_getMethodName;
		static Delegate GetGetMethodNameHandler ()
		{
			if (cb_getMethodName == null)
				cb_getMethodName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMethodName);
			return cb_getMethodName;
		}

		/// <summary>
		/// Like n_GetClassName, the managed string is copied into a new Java string for the caller.
		/// </summary>
		static IntPtr n_GetMethodName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.MethodName);
		}

		IntPtr id_getMethodName;
		public unsafe string MethodName {
			get {
				if (id_getMethodName == IntPtr.Zero)
					id_getMethodName = JNIEnv.GetMethodID (class_ref, "getMethodName", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getMethodName), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getRawSourceLine;
		static Delegate GetGetRawSourceLineHandler ()
		{
			if (cb_getRawSourceLine == null)
				cb_getRawSourceLine = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRawSourceLine);
			return cb_getRawSourceLine;
		}

		static IntPtr n_GetRawSourceLine (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackFrame> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.RawSourceLine);
		}

		IntPtr id_getRawSourceLine;
		public unsafe string RawSourceLine {
			get {
				// Resolved on first read against the object's own class with the no-argument,
				// String-returning signature.
				if (id_getRawSourceLine == IntPtr.Zero)
					id_getRawSourceLine = JNIEnv.GetMethodID (class_ref, "getRawSourceLine", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getRawSourceLine), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// The JNI name ties this invoker to the Java interface. java_class_ref, JniPeerMembers and
		/// ThresholdType all read from this one object.
		/// </summary>
		static readonly JniPeerMembers _members =  new XAPeerMembers ("com/newrelic/agent/android/hybrid/rninterface/IStackFrame", typeof (IStackFrameInvoker));
	}
}
