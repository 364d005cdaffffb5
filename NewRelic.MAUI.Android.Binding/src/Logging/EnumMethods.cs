/*
 * Exposes three Java logging classes to managed code over JNI: an invoker for LogReporting, then
 * LogReportingConfiguration, then NullAgentLog. Each class keeps one static JniPeerMembers table
 * bound to its Java class name, and every member call goes through that table as a
 * "name.signature" string. Managed calls run outward through InstanceMethods or StaticMethods.
 * Java calls come back in through the static n_ methods, which the runtime reaches through the
 * Get...Handler methods named in each Register attribute. Those n_ methods find the managed peer
 * for the JNI handle and call the virtual managed member, so an override in a managed subclass is
 * the code that runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Java.Interop;
using Com.Newrelic.Agent.Android.Logging;

namespace Com.Newrelic.Agent.Android.Logging {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.newrelic.agent.android.logging']/class[@name='LogReporting']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/logging/LogReporting", DoNotGenerateAcw=true)]
	internal class LogReportingInvoker : LogReporting {
		/// <summary>
		/// Binds the LogReporting Java class name to this invoker type. Both overrides below return
		/// data from this one table, so every lookup resolves against the LogReporting class.
		/// </summary>
		static readonly JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/newrelic/agent/android/logging/LogReporting", typeof (LogReportingInvoker));

		/// <summary>
		/// Wraps a Java object that already exists instead of creating one. Per JniHandleOwnership,
		/// transfer says whether the wrapper takes over the incoming reference or leaves it with
		/// the caller.
		/// </summary>
		public LogReportingInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			// Returns the managed peer type registered in _members, which the invocation helpers
			// use as the threshold type for this wrapper.
			get { return _members.ManagedPeerType; }
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.newrelic.agent.android.logging']/class[@name='LogReportingConfiguration']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/logging/LogReportingConfiguration", DoNotGenerateAcw=true)]
	public class LogReportingConfiguration : LoggingConfiguration {
		/// <summary>
		/// Shared by every member of this class for constructor, instance and static method
		/// lookups. Changing the class name string would break each Java call the class makes.
		/// </summary>
		static readonly JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/newrelic/agent/android/logging/LogReportingConfiguration", typeof (LogReportingConfiguration));

		/// <summary>
		/// The four callback delegates are built lazily by their Get...Handler methods on first
		/// request and then reused for the life of the process.
		/// </summary>
		static Delegate cb_getExpirationPeriod;
		static Delegate cb_getHarvestPeriod;
		static Delegate cb_isSampled;
		static Delegate cb_setConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_;

		/// <summary>
		/// JNI class reference taken from the same peer table that the method calls use.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference without running a Java constructor.
		/// </summary>
		protected LogReportingConfiguration (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe LogReportingConfiguration () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// A handle already exists when the Java side created this object first and is now
			// building its managed peer; returning here stops a second Java instance from being
			// made.
			if (Handle != IntPtr.Zero)
				return;

			// Makes the Java object for GetType(), takes over its local reference, and only then
			// runs the Java constructor. The handle has to be in place before FinishCreateInstance
			// so that any callback made during construction finds this peer.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		[global::Android.Runtime.Register (".ctor", "(ZLcom/newrelic/agent/android/logging/LogLevel;)V", "")]
		public unsafe LogReportingConfiguration (bool enabled, LogLevel level) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(ZLcom/newrelic/agent/android/logging/LogLevel;)V";

			if (Handle != IntPtr.Zero)
				return;

			// The try/finally wraps only the Java call, so level is kept reachable until the call
			// returns, even when it throws.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (enabled);
				// A null level is passed as a JNI null reference rather than failing on the cast.
				__args [1] = new JniArgumentValue (level == null ? IntPtr.Zero : ((Java.Lang.Object) level).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps the level wrapper from being collected while its raw handle is still in
				// use by the Java constructor.
				GC.KeepAlive (level);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(ZLcom/newrelic/agent/android/logging/LogLevel;JJI)V", "")]
		public unsafe LogReportingConfiguration (bool enabled, LogLevel level, long harvestPeriod, long expirationPeriod, int sampleRate) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// The argument order must match this signature: boolean, LogLevel, long, long, int.
			// harvestPeriod and expirationPeriod are both long, so swapping them would still
			// compile while passing each value into the other's slot.
			const string __id = "(ZLcom/newrelic/agent/android/logging/LogLevel;JJI)V";

			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (enabled);
				__args [1] = new JniArgumentValue (level == null ? IntPtr.Zero : ((Java.Lang.Object) level).Handle);
				__args [2] = new JniArgumentValue (harvestPeriod);
				__args [3] = new JniArgumentValue (expirationPeriod);
				__args [4] = new JniArgumentValue (sampleRate);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				GC.KeepAlive (level);
			}
		}

		/// <summary>
		/// The runtime calls this by the name given in ExpirationPeriod's Register attribute to get
		/// the native callback. The null check builds the delegate once and returns the cached one
		/// afterwards.
		/// </summary>
		static Delegate GetGetExpirationPeriodHandler ()
		{
			if (cb_getExpirationPeriod == null)
				cb_getExpirationPeriod = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetExpirationPeriod));
			return cb_getExpirationPeriod;
		}

		/// <summary>
		/// Entry point for Java calling getExpirationPeriod on a managed peer. DoNotTransfer finds
		/// the wrapper without taking over the caller's reference, and the value comes from the
		/// virtual property, so an override applies.
		/// </summary>
		static long n_GetExpirationPeriod (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<LogReportingConfiguration> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.ExpirationPeriod;
		}

		public virtual unsafe long ExpirationPeriod {
			[global::Android.Runtime.Register ("getExpirationPeriod", "()J", "GetGetExpirationPeriodHandler")]
			get {
				const string __id = "getExpirationPeriod.()J";
				// The method takes no arguments, so the argument pointer is null. The "()J" part
				// of the id selects a long return.
				return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			}
		}

		static Delegate GetGetHarvestPeriodHandler ()
		{
			// Same lazy build-and-cache pattern as the expiration handler, using the
			// long-returning marshal delegate.
			if (cb_getHarvestPeriod == null)
				cb_getHarvestPeriod = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetHarvestPeriod));
			return cb_getHarvestPeriod;
		}

		/// <summary>
		/// Java-to-managed path for getHarvestPeriod; it resolves the peer and reads the virtual
		/// HarvestPeriod.
		/// </summary>
		static long n_GetHarvestPeriod (IntPtr jnienv, IntPtr native__this)
		{
			var __this = Java.Lang.Object.GetObject<LogReportingConfiguration> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.HarvestPeriod;
		}

		public virtual unsafe long HarvestPeriod {
			[global::Android.Runtime.Register ("getHarvestPeriod", "()J", "GetGetHarvestPeriodHandler")]
			get {
				const string __id = "getHarvestPeriod.()J";
				// Calls Java getHarvestPeriod with no arguments and returns its long.
				return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
			}
		}

		static Delegate GetIsSampledHandler ()
		{
			// Caches the boolean-returning callback used when Java calls isSampled on a managed
			// subclass.
			if (cb_isSampled == null)
				cb_isSampled = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsSampled));
			return cb_isSampled;
		}

		static bool n_IsSampled (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the peer from the Java this reference and returns the virtual IsSampled
			// value to Java.
			var __this = Java.Lang.Object.GetObject<LogReportingConfiguration> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.IsSampled;
		}

		public virtual unsafe bool IsSampled {
			[global::Android.Runtime.Register ("isSampled", "()Z", "GetIsSampledHandler")]
			get {
				const string __id = "isSampled.()Z";
				// Calls Java isSampled and returns its boolean result unchanged.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// A static Java method has no override to dispatch to, so the Register attribute names no
		/// handler and no callback exists for it.
		/// </summary>
		[global::Android.Runtime.Register ("reseed", "()I", "")]
		public static unsafe int Reseed ()
		{
			const string __id = "reseed.()I";
			// Goes through StaticMethods, so no instance or handle is needed, and the int comes
			// back unchanged from Java.
			return _members.StaticMethods.InvokeInt32Method (__id, null);
		}

		static Delegate GetSetConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_Handler ()
		{
			// Builds the callback for setConfiguration once, using the delegate shape that takes
			// one reference argument and returns void.
			if (cb_setConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_ == null)
				cb_setConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_));
			return cb_setConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_;
		}

		static void n_SetConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_ (IntPtr jnienv, IntPtr native__this, IntPtr native_logReportingConfiguration)
		{
			var __this = Java.Lang.Object.GetObject<LogReportingConfiguration> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Turns the incoming argument handle into its managed wrapper before the virtual
			// SetConfiguration is called.
			var logReportingConfiguration = Java.Lang.Object.GetObject<LogReportingConfiguration> (native_logReportingConfiguration, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetConfiguration (logReportingConfiguration);
		}

		[global::Android.Runtime.Register ("setConfiguration", "(Lcom/newrelic/agent/android/logging/LogReportingConfiguration;)V", "GetSetConfiguration_Lcom_newrelic_agent_android_logging_LogReportingConfiguration_Handler")]
		public virtual unsafe void SetConfiguration (LogReportingConfiguration logReportingConfiguration)
		{
			const string __id = "setConfiguration.(Lcom/newrelic/agent/android/logging/LogReportingConfiguration;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null configuration is sent as a JNI null reference; otherwise the wrapper's
				// current handle is passed.
				__args [0] = new JniArgumentValue (logReportingConfiguration == null ? IntPtr.Zero : logReportingConfiguration.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the argument's wrapper alive until Java has finished with the handle taken
				// from it.
				GC.KeepAlive (logReportingConfiguration);
			}
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.newrelic.agent.android.logging']/class[@name='NullAgentLog']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/logging/NullAgentLog", DoNotGenerateAcw=true)]
	public class NullAgentLog : Java.Lang.Object, IAgentLog {
		/// <summary>
		/// Every logging member of this class forwards to the matching Java method, so any
		/// filtering or dropping of messages happens on the Java side.
		/// </summary>
		static readonly JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/newrelic/agent/android/logging/NullAgentLog", typeof (NullAgentLog));

		/// <summary>
		/// Nine cached callbacks, one per Java method that can be overridden: get and set level,
		/// plus the seven logging overloads.
		/// </summary>
		static Delegate cb_getLevel;
		static Delegate cb_setLevel_I;
		static Delegate cb_audit_Ljava_lang_String_;
		static Delegate cb_debug_Ljava_lang_String_;
		static Delegate cb_error_Ljava_lang_String_;
		static Delegate cb_error_Ljava_lang_String_Ljava_lang_Throwable_;
		static Delegate cb_info_Ljava_lang_String_;
		static Delegate cb_verbose_Ljava_lang_String_;
		static Delegate cb_warn_Ljava_lang_String_;

		/// <summary>
		/// JNI class reference for the NullAgentLog Java class, read from the shared peer table.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java NullAgentLog reference without constructing a new Java object.
		/// </summary>
		protected NullAgentLog (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe NullAgentLog () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// Skips creation when the Java side already made the object and this call is only
			// building its managed peer.
			if (Handle != IntPtr.Zero)
				return;

			// Same three steps as the other constructors: create the object for the runtime type,
			// take over its local reference, then run the Java no-argument constructor.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		static Delegate GetGetLevelHandler ()
		{
			// Lazily builds the int-returning callback for getLevel.
			if (cb_getLevel == null)
				cb_getLevel = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetLevel));
			return cb_getLevel;
		}

		static int n_GetLevel (IntPtr jnienv, IntPtr native__this)
		{
			// Handles Java calling getLevel; it finds the peer without taking over the reference
			// and returns the virtual Level getter.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.Level;
		}

		static Delegate GetSetLevel_IHandler ()
		{
			// Lazily builds the callback for setLevel, which takes one int and returns void.
			if (cb_setLevel_I == null)
				cb_setLevel_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPI_V (n_SetLevel_I));
			return cb_setLevel_I;
		}

		static void n_SetLevel_I (IntPtr jnienv, IntPtr native__this, int level)
		{
			// Passes the int from Java unchanged into the virtual Level setter.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Level = level;
		}

		public virtual unsafe int Level {
			[global::Android.Runtime.Register ("getLevel", "()I", "GetGetLevelHandler")]
			get {
				const string __id = "getLevel.()I";
				// The getter reads the level from Java on each access; nothing is stored on the
				// managed side.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
			[global::Android.Runtime.Register ("setLevel", "(I)V", "GetSetLevel_IHandler")]
			set {
				const string __id = "setLevel.(I)V";
				// The one int argument sits in a stack buffer that lasts only for this call,
				// matching the "(I)V" signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static Delegate GetAudit_Ljava_lang_String_Handler ()
		{
			// Builds the callback for audit once and reuses it.
			if (cb_audit_Ljava_lang_String_ == null)
				cb_audit_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Audit_Ljava_lang_String_));
			return cb_audit_Ljava_lang_String_;
		}

		static void n_Audit_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a managed string. DoNotTransfer leaves the incoming
			// reference to its caller.
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Audit (message);
		}

		[global::Android.Runtime.Register ("audit", "(Ljava/lang/String;)V", "GetAudit_Ljava_lang_String_Handler")]
		public virtual unsafe void Audit (string message)
		{
			const string __id = "audit.(Ljava/lang/String;)V";
			// NewString creates a JNI local reference for the message, and the finally block
			// deletes it. Without that, repeated logging from one long-running native frame would
			// pile up local references.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Runs even when the Java call throws, so the local string reference is always
				// released.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}

		static Delegate GetDebug_Ljava_lang_String_Handler ()
		{
			// Builds the debug callback once; it has the same shape as the other single-string
			// loggers.
			if (cb_debug_Ljava_lang_String_ == null)
				cb_debug_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Debug_Ljava_lang_String_));
			return cb_debug_Ljava_lang_String_;
		}

		static void n_Debug_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			// Resolves the peer, converts the Java string to a managed string, and dispatches to
			// the virtual Debug.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Debug (message);
		}

		[global::Android.Runtime.Register ("debug", "(Ljava/lang/String;)V", "GetDebug_Ljava_lang_String_Handler")]
		public virtual unsafe void Debug (string message)
		{
			const string __id = "debug.(Ljava/lang/String;)V";
			// Same string marshalling as Audit: create a local reference, pass it, then delete it
			// in finally.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}

		static Delegate GetError_Ljava_lang_String_Handler ()
		{
			// Builds the callback for the one-string error overload. The two-argument overload has
			// its own delegate and handler.
			if (cb_error_Ljava_lang_String_ == null)
				cb_error_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Error_Ljava_lang_String_));
			return cb_error_Ljava_lang_String_;
		}

		static void n_Error_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			// Handles Java's error(String): it converts the message and calls the one-argument
			// virtual Error.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Error (message);
		}

		[global::Android.Runtime.Register ("error", "(Ljava/lang/String;)V", "GetError_Ljava_lang_String_Handler")]
		public virtual unsafe void Error (string message)
		{
			const string __id = "error.(Ljava/lang/String;)V";
			// Marshals the message exactly like the other single-string loggers.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}

		static Delegate GetError_Ljava_lang_String_Ljava_lang_Throwable_Handler ()
		{
			// The two-argument error overload uses the delegate shape with two reference
			// arguments.
			if (cb_error_Ljava_lang_String_Ljava_lang_Throwable_ == null)
				cb_error_Ljava_lang_String_Ljava_lang_Throwable_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_V (n_Error_Ljava_lang_String_Ljava_lang_Throwable_));
			return cb_error_Ljava_lang_String_Ljava_lang_Throwable_;
		}

		static void n_Error_Ljava_lang_String_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message, IntPtr native_cause)
		{
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Wraps the Throwable handle as a managed Throwable; a null cause from Java becomes a
			// null reference.
			var cause = Java.Lang.Object.GetObject<Java.Lang.Throwable> (native_cause, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Error (message, cause);
		}

		[global::Android.Runtime.Register ("error", "(Ljava/lang/String;Ljava/lang/Throwable;)V", "GetError_Ljava_lang_String_Ljava_lang_Throwable_Handler")]
		public virtual unsafe void Error (string message, Java.Lang.Throwable cause)
		{
			const string __id = "error.(Ljava/lang/String;Ljava/lang/Throwable;)V";
			// Two kinds of cleanup follow: the message is a raw local reference made here, so it
			// is deleted, while the cause is a managed wrapper, so it is only kept alive.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_message);
				// A null cause is sent as a JNI null reference, so the Java method receives a null
				// Throwable.
				__args [1] = new JniArgumentValue (cause == null ? IntPtr.Zero : cause.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
				// Keeps the cause wrapper reachable until the Java call has used its handle.
				GC.KeepAlive (cause);
			}
		}

		static Delegate GetInfo_Ljava_lang_String_Handler ()
		{
			// Builds the info callback once and returns the cached delegate afterwards.
			if (cb_info_Ljava_lang_String_ == null)
				cb_info_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Info_Ljava_lang_String_));
			return cb_info_Ljava_lang_String_;
		}

		static void n_Info_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Converts the Java message and forwards it to the virtual Info, so a managed override
			// can handle it.
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Info (message);
		}

		[global::Android.Runtime.Register ("info", "(Ljava/lang/String;)V", "GetInfo_Ljava_lang_String_Handler")]
		public virtual unsafe void Info (string message)
		{
			const string __id = "info.(Ljava/lang/String;)V";
			// The local string reference is freed in finally whether or not the Java call throws.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}

		static Delegate GetVerbose_Ljava_lang_String_Handler ()
		{
			// Builds the verbose callback once and reuses it.
			if (cb_verbose_Ljava_lang_String_ == null)
				cb_verbose_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Verbose_Ljava_lang_String_));
			return cb_verbose_Ljava_lang_String_;
		}

		static void n_Verbose_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			// Resolves the managed peer and dispatches the converted message to the virtual
			// Verbose.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Verbose (message);
		}

		[global::Android.Runtime.Register ("verbose", "(Ljava/lang/String;)V", "GetVerbose_Ljava_lang_String_Handler")]
		public virtual unsafe void Verbose (string message)
		{
			const string __id = "verbose.(Ljava/lang/String;)V";
			// Same marshalling as the other loggers: a local reference that is created, passed,
			// then deleted.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}

		static Delegate GetWarn_Ljava_lang_String_Handler ()
		{
			// Builds the warn callback once and reuses it.
			if (cb_warn_Ljava_lang_String_ == null)
				cb_warn_Ljava_lang_String_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Warn_Ljava_lang_String_));
			return cb_warn_Ljava_lang_String_;
		}

		static void n_Warn_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			// Converts the Java message and forwards it to the virtual Warn.
			var __this = Java.Lang.Object.GetObject<NullAgentLog> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			var message = global::Android.Runtime.JNIEnv.GetString (native_message, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Warn (message);
		}

		[global::Android.Runtime.Register ("warn", "(Ljava/lang/String;)V", "GetWarn_Ljava_lang_String_Handler")]
		public virtual unsafe void Warn (string message)
		{
			const string __id = "warn.(Ljava/lang/String;)V";
			// Creates the local string reference for warn and releases it in finally, as the other
			// logging methods do.
			IntPtr native_message = global::Android.Runtime.JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_message);
			}
		}
	}
}
