/*
 * Binds a Java class that implements `IStackTraceException` and exposes two string getters,
 * `Cause` and `ExceptionName`. It derives from `Java.Lang.Object`, not `Throwable`, so `Cause`
 * here is a plain string. Only the protected handle constructor is declared, so instances come
 * from wrapping existing Java objects, such as the value of `StackTrace.StackTraceException`. Each
 * getter calls its Java method virtually through `_members` and converts the string result. Each
 * handler and `n_` callback pair lets Java calls reach managed overrides.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Newrelic.Agent.Android.Hybrid {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTraceException']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/StackTraceException", DoNotGenerateAcw=true)]
	public class StackTraceException : global::Java.Lang.Object, global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException {
		/// <summary>
		/// `new` hides the inherited `class_ref`; this one returns the JNI class handle of this
		/// Java type from `_members`.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; `transfer` states whether this instance takes ownership
		/// of `javaReference`.
		/// </summary>
		protected StackTraceException (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getCause;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the `Cause` `Register` attribute. It creates the callback delegate
		/// once and returns the cached one afterwards.
		/// </summary>
		static Delegate GetGetCauseHandler ()
		{
			if (cb_getCause is null)
				cb_getCause = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetCause);
			return cb_getCause;
		}

		/// <summary>
		/// Java-to-managed path: it resolves the managed peer without taking the caller's reference
		/// and returns its `Cause` as a new Java string.
		/// </summary>
		static IntPtr n_GetCause (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTraceException> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Cause);
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual, so a subclass override answers both .NET callers and, through `n_GetCause`,
		/// Java callers.
		/// </summary>
		public virtual unsafe string? Cause {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTraceException']/method[@name='getCause' and count(parameter)=0]"
			[Register ("getCause", "()Ljava/lang/String;", "GetGetCauseHandler")]
			get {
				const string __id = "getCause.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Converts the returned Java string and releases its local reference.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getExceptionName;
#pragma warning disable 0169
		static Delegate GetGetExceptionNameHandler ()
		{
			if (cb_getExceptionName is null)
				cb_getExceptionName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetExceptionName);
			return cb_getExceptionName;
		}

		/// <summary>
		/// Returns the managed, possibly overridden, `ExceptionName` to Java as a new string.
		/// </summary>
		static IntPtr n_GetExceptionName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTraceException> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ExceptionName);
		}
#pragma warning restore 0169

		public virtual unsafe string? ExceptionName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTraceException']/method[@name='getExceptionName' and count(parameter)=0]"
			[Register ("getExceptionName", "()Ljava/lang/String;", "GetGetExceptionNameHandler")]
			get {
				const string __id = "getExceptionName.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Converts the string returned by `getExceptionName` and releases its local
					// reference.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Shared JNI binding for this Java class name; every member above reaches Java through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/newrelic/agent/android/hybrid/StackTraceException", typeof (StackTraceException));
	}
}
#pragma warning restore 1591
