/*
 * Binds a Java `Throwable` subclass that carries an error report: name, message, stack text, a
 * fatal flag, a build ID and optional attributes. Two public constructors create the Java object
 * through JNI and attach it to the new managed instance. Each getter calls its Java method
 * virtually through `_members`, keyed by a "name.signature" string, and converts the result into a
 * string, bool, dictionary, `IStackTraceException` or `IStack` array. The static handler and `n_`
 * callback pairs, named in each `Register` attribute, let Java calls reach managed overrides of
 * these virtual members.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Newrelic.Agent.Android.Hybrid {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']"
	[global::Android.Runtime.Register ("com/newrelic/agent/android/hybrid/StackTrace", DoNotGenerateAcw=true)]
	public class StackTrace : global::Java.Lang.Throwable, global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTrace {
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
			// The threshold class is the declared Java class of this type, taken from `_members`,
			// not a per-instance runtime class.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when wrapping an existing Java object; `transfer` decides who owns `javaReference`.
		/// </summary>
		protected StackTrace (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/constructor[@name='StackTrace' and count(parameter)=5 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='boolean'] and parameter[5][@type='java.lang.String']]"
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V", "")]
		public unsafe StackTrace (string? errorName, string? errorMessage, string? errorStack, bool isFatal, string? buildId) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// `Handle` is non-zero here only if a Java peer was already attached before this body
			// ran; in that case no second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			// Each argument string becomes a JNI local reference, and the `finally` block below
			// deletes all four even if creation throws.
			IntPtr native_errorName = global::Android.Runtime.JNIEnv.NewString (errorName);
			IntPtr native_errorMessage = global::Android.Runtime.JNIEnv.NewString (errorMessage);
			IntPtr native_errorStack = global::Android.Runtime.JNIEnv.NewString (errorStack);
			IntPtr native_buildId = global::Android.Runtime.JNIEnv.NewString (buildId);
			try {
				// Slots must follow the Java signature order: three strings, then the boolean,
				// then the build ID string.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [5];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_errorName);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_errorMessage);
				__args [2] = new global::Java.Interop.JniArgumentValue (native_errorStack);
				__args [3] = new global::Java.Interop.JniArgumentValue (isFatal);
				__args [4] = new global::Java.Interop.JniArgumentValue (native_buildId);
				// The Java object is created in two steps around `SetHandle`, so this managed
				// instance is attached to it before construction finishes. `GetType()` passes the
				// actual runtime type, which may be a subclass.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V", GetType (), __args);
				// `TransferLocalRef` hands the returned local reference to this instance, which
				// holds it from then on.
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorName);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorMessage);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorStack);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_buildId);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/constructor[@name='StackTrace' and count(parameter)=6 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='boolean'] and parameter[5][@type='java.lang.String'] and parameter[6][@type='java.util.Map&lt;java.lang.String, java.lang.Object&gt;']]"
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;Ljava/util/Map;)V", "")]
		public unsafe StackTrace (string? errorName, string? errorMessage, string? errorStack, bool isFatal, string? buildId, global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object?>? attributes) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_errorName = global::Android.Runtime.JNIEnv.NewString (errorName);
			IntPtr native_errorMessage = global::Android.Runtime.JNIEnv.NewString (errorMessage);
			IntPtr native_errorStack = global::Android.Runtime.JNIEnv.NewString (errorStack);
			IntPtr native_buildId = global::Android.Runtime.JNIEnv.NewString (buildId);
			// Converts the managed dictionary into a Java Map local reference; it goes in the
			// sixth slot, matching the `Map` at the end of the signature.
			IntPtr native_attributes = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (attributes);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [6];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_errorName);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_errorMessage);
				__args [2] = new global::Java.Interop.JniArgumentValue (native_errorStack);
				__args [3] = new global::Java.Interop.JniArgumentValue (isFatal);
				__args [4] = new global::Java.Interop.JniArgumentValue (native_buildId);
				__args [5] = new global::Java.Interop.JniArgumentValue (native_attributes);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;Ljava/util/Map;)V", GetType (), __args);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ZLjava/lang/String;Ljava/util/Map;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorName);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorMessage);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_errorStack);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_buildId);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_attributes);
				// Keeps the managed dictionary reachable until the JNI call and reference cleanup
				// are done.
				global::System.GC.KeepAlive (attributes);
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getBuildId;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the `BuildId` `Register` attribute. It builds the callback delegate
		/// once and reuses it on later requests.
		/// </summary>
		static Delegate GetGetBuildIdHandler ()
		{
			if (cb_getBuildId is null)
				cb_getBuildId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetBuildId);
			return cb_getBuildId;
		}

		/// <summary>
		/// Calls the virtual `BuildId` property, so a managed subclass override supplies the value
		/// Java receives, as a new Java string.
		/// </summary>
		static IntPtr n_GetBuildId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.BuildId);
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual so subclasses can override it. The base getter asks the Java object for
		/// `getBuildId`, dispatched virtually on the Java side.
		/// </summary>
		public virtual unsafe string? BuildId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getBuildId' and count(parameter)=0]"
			[Register ("getBuildId", "()Ljava/lang/String;", "GetGetBuildIdHandler")]
			get {
				// The key is the Java method name joined to its JNI signature by a dot; `_members`
				// uses it to find and cache the method.
				const string __id = "getBuildId.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// `GetString` turns the returned local reference into a managed string and
					// releases that reference.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getCustomAttributes;
#pragma warning disable 0169
		static Delegate GetGetCustomAttributesHandler ()
		{
			if (cb_getCustomAttributes is null)
				cb_getCustomAttributes = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetCustomAttributes);
			return cb_getCustomAttributes;
		}

		/// <summary>
		/// Returns the managed attributes to Java as a new local Map reference built by
		/// `JavaDictionary`.
		/// </summary>
		static IntPtr n_GetCustomAttributes (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (__this.CustomAttributes);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getCustomAttributes' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object?>? CustomAttributes {
			[Register ("getCustomAttributes", "()Ljava/util/Map;", "GetGetCustomAttributesHandler")]
			get {
				const string __id = "getCustomAttributes.()Ljava/util/Map;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the returned Java Map as a managed `IDictionary` and takes ownership
					// of the local reference.
					return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_isFatal;
#pragma warning disable 0169
		static Delegate GetIsFatalHandler ()
		{
			if (cb_isFatal is null)
				cb_isFatal = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z)n_IsFatal);
			return cb_isFatal;
		}

		/// <summary>
		/// Java-to-managed path for `isFatal`: it reads the managed, possibly overridden, `IsFatal`
		/// and returns it as a JNI boolean.
		/// </summary>
		static bool n_IsFatal (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsFatal;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='isFatal' and count(parameter)=0]"
		public virtual unsafe bool IsFatal {
			[Register ("isFatal", "()Z", "GetIsFatalHandler")]
			get {
				const string __id = "isFatal.()Z";
				try {
					// A boolean needs no reference cleanup, so the value returned by the virtual
					// Java call is passed back directly.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getStackId;
#pragma warning disable 0169
		static Delegate GetGetStackIdHandler ()
		{
			if (cb_getStackId is null)
				cb_getStackId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetStackId);
			return cb_getStackId;
		}

		/// <summary>
		/// Returns the managed `StackId`, possibly from an override, to Java as a new string.
		/// </summary>
		static IntPtr n_GetStackId (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.StackId);
		}
#pragma warning restore 0169

		public virtual unsafe string? StackId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getStackId' and count(parameter)=0]"
			[Register ("getStackId", "()Ljava/lang/String;", "GetGetStackIdHandler")]
			get {
				// Key for the Java `getStackId` method, which returns a String.
				const string __id = "getStackId.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getStackTraceException;
#pragma warning disable 0169
		static Delegate GetGetStackTraceExceptionHandler ()
		{
			if (cb_getStackTraceException is null)
				cb_getStackTraceException = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetStackTraceException);
			return cb_getStackTraceException;
		}

		static IntPtr n_GetStackTraceException (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// `ToLocalJniHandle` returns a local reference to the Java peer of the managed
			// `IStackTraceException` value, which Java then receives.
			return JNIEnv.ToLocalJniHandle (__this.StackTraceException);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getStackTraceException' and count(parameter)=0]"
		public virtual unsafe global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException? StackTraceException {
			[Register ("getStackTraceException", "()Lcom/newrelic/agent/android/hybrid/rninterface/IStackTraceException;", "GetGetStackTraceExceptionHandler")]
			get {
				const string __id = "getStackTraceException.()Lcom/newrelic/agent/android/hybrid/rninterface/IStackTraceException;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the returned reference as a managed `IStackTraceException` and takes
					// ownership of the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStackTraceException> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getStackType;
#pragma warning disable 0169
		static Delegate GetGetStackTypeHandler ()
		{
			if (cb_getStackType is null)
				cb_getStackType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetStackType);
			return cb_getStackType;
		}

		static IntPtr n_GetStackType (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands the managed `StackType` value to Java as a new string.
			return JNIEnv.NewString (__this.StackType);
		}
#pragma warning restore 0169

		public virtual unsafe string? StackType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getStackType' and count(parameter)=0]"
			[Register ("getStackType", "()Ljava/lang/String;", "GetGetStackTypeHandler")]
			get {
				const string __id = "getStackType.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Consumes the local string reference returned by `getStackType`.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// This member may not be properly documented. Please see it's declaration in the Metadata.xml file, or the corresponding MethodInfo.cs file.

		static Delegate? cb_getStacks;
#pragma warning disable 0169
		static Delegate GetGetStacksHandler ()
		{
			if (cb_getStacks is null)
				cb_getStacks = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L)n_GetStacks);
			return cb_getStacks;
		}

		static IntPtr n_GetStacks (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Newrelic.Agent.Android.Hybrid.StackTrace> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Builds a new Java array of `IStack` from the managed result of `GetStacks`.
			return JNIEnv.NewArray<global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack> (__this.GetStacks ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.newrelic.agent.android.hybrid']/class[@name='StackTrace']/method[@name='getStacks' and count(parameter)=0]"
		[Register ("getStacks", "()[Lcom/newrelic/agent/android/hybrid/rninterface/IStack;", "GetGetStacksHandler")]
		public virtual unsafe global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack? []? GetStacks ()
		{
			const string __id = "getStacks.()[Lcom/newrelic/agent/android/hybrid/rninterface/IStack;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// `GetArray` converts the Java array into a managed array typed as `IStack` and
				// consumes the local reference.
				return (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack?[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Newrelic.Agent.Android.Hybrid.Rninterface.IStack));
			} finally {
			}
		}

		/// <summary>
		/// Shared JNI binding between the Java class name and this managed type; every constructor,
		/// getter and threshold member above goes through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/newrelic/agent/android/hybrid/StackTrace", typeof (StackTrace));
	}
}
#pragma warning restore 1591
