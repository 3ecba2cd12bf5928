/*
 * Wraps a Java LinearLayout subclass so managed code can create it and call its methods through
 * JNI, and so Java can call back into managed overrides of those methods. Each managed method
 * packs its arguments into a stack array of JNI values, turning a null object into a zero handle,
 * then calls the Java method named by a name-plus-signature key through one shared static member
 * table. Each paired static n_ method runs the other way: Java reaches it through a delegate
 * cached in a cb_ field, it finds the managed peer for the Java this, and it forwards to the
 * virtual method. A constructor must give the object its Java handle before any other member can
 * use it.
 */
using System;
using Android.Runtime;

namespace ME.Dordavan.Circleindicator
{
	// Metadata.xml XPath class reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']"
	[global::Android.Runtime.Register("me/dordavan/circleindicator/CircleIndicator2", DoNotGenerateAcw=true)]
	public class CircleIndicator2 : global::Android.Widget.LinearLayout {
	/// <summary>
	/// Per-class table holding the Java class reference and cached method IDs; every constructor,
	/// call and callback below looks its Java member up here by key, and the type argument ties the
	/// table to this managed class.
	/// </summary>
	static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("me/dordavan/circleindicator/CircleIndicator2", typeof (global::ME.Dordavan.Circleindicator.CircleIndicator2));
	/// <summary>
	/// Hides the base layout's class reference so callers get this Java class instead; the handle
	/// belongs to the shared table, so callers must not release it.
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
	/// Used when a Java object already exists and needs a managed wrapper: it adopts the given
	/// reference as transfer says instead of creating a new Java object.
	/// </summary>
	protected CircleIndicator2 (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

	[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
	public unsafe CircleIndicator2 (global::Android.Content.Context context) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
		// A handle is already set when Java created the object first and the runtime is activating
		// its managed peer, so a second Java object must not be made.
		if (Handle != IntPtr.Zero)
			return;

		try {
			// The argument array lives on the stack only for this call; its length must match the
			// parameter count in the signature string.
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// A null context is passed to Java as a zero handle, which Java reads as null.
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			// Passing GetType() rather than this class means a managed subclass is backed by its
			// own Java type.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
			// TransferLocalRef makes the peer take ownership of the returned reference, so it must
			// not be released or reused here; storing the handle before FinishCreateInstance means
			// the object already holds its reference when that call receives this.
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
		} finally {
			// Keeps the context wrapper reachable until Java returns, so its handle stays valid
			// while Java is using it.
			global::System.GC.KeepAlive (context);
		}
	}

	[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
	public unsafe CircleIndicator2 (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
		if (Handle != IntPtr.Zero)
			return;

		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
		} finally {
			global::System.GC.KeepAlive (context);
			// attrs needs its own guard for the same reason as context, since Java reads both
			// handles during construction.
			global::System.GC.KeepAlive (attrs);
		}
	}

	[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
	public unsafe CircleIndicator2 (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
		if (Handle != IntPtr.Zero)
			return;

		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [3];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			__args [2] = new global::Java.Interop.JniArgumentValue (defStyleAttr);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
		} finally {
			global::System.GC.KeepAlive (context);
			global::System.GC.KeepAlive (attrs);
		}
	}

	[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
	public unsafe CircleIndicator2 (global::Android.Content.Context context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer) {
		if (Handle != IntPtr.Zero)
			return;

		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [4];
			__args [0] = new global::Java.Interop.JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			__args [2] = new global::Java.Interop.JniArgumentValue (defStyleAttr);
			__args [3] = new global::Java.Interop.JniArgumentValue (defStyleRes);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", this, __args);
		} finally {
			global::System.GC.KeepAlive (context);
			global::System.GC.KeepAlive (attrs);
		}
	}

	/// <summary>
	/// Cached delegate for Java calls to getAdapterDataObserver; it stays null until the runtime
	/// first asks for the handler, and every cb_ field below follows the same pattern.
	/// </summary>
	static Delegate? cb_getAdapterDataObserver;
#pragma warning disable 0169
	/// <summary>
	/// Named as a string in the Register attribute on the property, which is how the runtime finds
	/// it when a managed subclass overrides the getter; nothing in managed code calls it directly.
	/// </summary>
	static Delegate GetGetAdapterDataObserverHandler ()
	{
		// CreateDelegate wraps the static method so a managed exception thrown during the callback
		// is handed back to Java instead of escaping across the native boundary.
		if (cb_getAdapterDataObserver is null)
			cb_getAdapterDataObserver = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAdapterDataObserver);
		return cb_getAdapterDataObserver;
	}

	/// <summary>
	/// Entry point Java uses when it calls the getter on an object whose managed type overrides it.
	/// </summary>
	static IntPtr n_GetAdapterDataObserver (IntPtr jnienv, IntPtr native__this)
	{
		// Looks up the managed peer for the Java this; DoNotTransfer because the JNI caller still
		// owns that reference and frees it.
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// Gives Java a new local reference to the observer; a null observer yields a zero handle,
		// which Java reads as null.
		return JNIEnv.ToLocalJniHandle (__this.AdapterDataObserver);
	}
#pragma warning restore 0169

	public unsafe virtual global::AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver? AdapterDataObserver {
		// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='getAdapterDataObserver' and count(parameter)=0]"
		[Register ("getAdapterDataObserver", "()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver;", "GetGetAdapterDataObserverHandler")]
		get {
			// Name plus JNI signature is the lookup key; the table resolves the method ID on first
			// use, so a key that does not match the Java method fails at run time, not at build
			// time.
			const string __id = "getAdapterDataObserver.()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver;";
			try {
				// null stands for an empty argument list; when this instance is a managed
				// subclass, the table can use a nonvirtual call so a base access reaches the Java
				// code instead of looping back into the override.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Takes ownership of the returned local reference and yields the wrapper for that
				// Java object; a zero handle gives null.
				return global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}

	static Delegate? cb_animatePageSelected_I;
#pragma warning disable 0169
	static Delegate GetAnimatePageSelected_IHandler ()
	{
		if (cb_animatePageSelected_I is null)
			cb_animatePageSelected_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_AnimatePageSelected_I);
		return cb_animatePageSelected_I;
	}

	/// <summary>
	/// The Java int arrives unchanged, so it is forwarded without conversion.
	/// </summary>
	static void n_AnimatePageSelected_I (IntPtr jnienv, IntPtr native__this, int p0)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.AnimatePageSelected (p0);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='animatePageSelected' and count(parameter)=1 and parameter[1][@type='int']]"
	[Register ("animatePageSelected", "(I)V", "GetAnimatePageSelected_IHandler")]
	public unsafe virtual void AnimatePageSelected (int p0)
	{
		const string __id = "animatePageSelected.(I)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			// Only a primitive goes across, so no keep-alive is needed in the finally block.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the two-argument attach callback; its long name encodes both parameter types, so
	/// it cannot clash with another overload.
	/// </summary>
	static Delegate? cb_attachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_;
#pragma warning disable 0169
	static Delegate GetAttachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_Handler ()
	{
		if (cb_attachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_ is null)
			cb_attachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_AttachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_);
		return cb_attachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_;
	}

	/// <summary>
	/// Both object arguments are mapped to managed wrappers before the call; DoNotTransfer leaves
	/// their references with the Java caller.
	/// </summary>
	static void n_AttachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_ (IntPtr jnienv, IntPtr native__this, IntPtr native_recyclerView, IntPtr native_snapHelper)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		var recyclerView = global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView> (native_recyclerView, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		var snapHelper = global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.SnapHelper> (native_snapHelper, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.AttachToRecyclerView (recyclerView, snapHelper);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='attachToRecyclerView' and count(parameter)=2 and parameter[1][@type='androidx.recyclerview.widget.RecyclerView'] and parameter[2][@type='androidx.recyclerview.widget.SnapHelper']]"
	[Register ("attachToRecyclerView", "(Landroidx/recyclerview/widget/RecyclerView;Landroidx/recyclerview/widget/SnapHelper;)V", "GetAttachToRecyclerView_Landroidx_recyclerview_widget_RecyclerView_Landroidx_recyclerview_widget_SnapHelper_Handler")]
	public unsafe virtual void AttachToRecyclerView (global::AndroidX.RecyclerView.Widget.RecyclerView recyclerView, global::AndroidX.RecyclerView.Widget.SnapHelper? snapHelper)
	{
		const string __id = "attachToRecyclerView.(Landroidx/recyclerview/widget/RecyclerView;Landroidx/recyclerview/widget/SnapHelper;)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			// recyclerView is still checked for null even though its type is non-nullable, so a
			// null reaches Java as a zero handle rather than a null dereference here.
			__args [0] = new global::Java.Interop.JniArgumentValue ((recyclerView == null) ? IntPtr.Zero : ((global::Java.Lang.Object) recyclerView).Handle);
			__args [1] = new global::Java.Interop.JniArgumentValue ((snapHelper == null) ? IntPtr.Zero : ((global::Java.Lang.Object) snapHelper).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Both wrappers stay reachable until Java returns, because Java reads their handles
			// during the call.
			global::System.GC.KeepAlive (recyclerView);
			global::System.GC.KeepAlive (snapHelper);
		}
	}

	/// <summary>
	/// Cache for the one-int overload of changeIndicatorResource.
	/// </summary>
	static Delegate? cb_changeIndicatorResource_I;
#pragma warning disable 0169
	static Delegate GetChangeIndicatorResource_IHandler ()
	{
		if (cb_changeIndicatorResource_I is null)
			cb_changeIndicatorResource_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_ChangeIndicatorResource_I);
		return cb_changeIndicatorResource_I;
	}

	static void n_ChangeIndicatorResource_I (IntPtr jnienv, IntPtr native__this, int p0)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.ChangeIndicatorResource (p0);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='changeIndicatorResource' and count(parameter)=1 and parameter[1][@type='int']]"
	[Register ("changeIndicatorResource", "(I)V", "GetChangeIndicatorResource_IHandler")]
	public unsafe virtual void ChangeIndicatorResource (int p0)
	{
		const string __id = "changeIndicatorResource.(I)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Separate cache from the one-int overload, because Java tells overloads apart by signature,
	/// (I)V against (II)V.
	/// </summary>
	static Delegate? cb_changeIndicatorResource_II;
#pragma warning disable 0169
	static Delegate GetChangeIndicatorResource_IIHandler ()
	{
		if (cb_changeIndicatorResource_II is null)
			cb_changeIndicatorResource_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_ChangeIndicatorResource_II);
		return cb_changeIndicatorResource_II;
	}

	static void n_ChangeIndicatorResource_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.ChangeIndicatorResource (p0, p1);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='changeIndicatorResource' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
	[Register ("changeIndicatorResource", "(II)V", "GetChangeIndicatorResource_IIHandler")]
	public unsafe virtual void ChangeIndicatorResource (int p0, int p1)
	{
		// Each overload carries its own key; arguments below go in signature order, and since both
		// are int, swapping them would pass the values to the wrong Java parameters without any
		// error.
		const string __id = "changeIndicatorResource.(II)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			__args [1] = new global::Java.Interop.JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the createIndicators callback, filled on first request like the others.
	/// </summary>
	static Delegate? cb_createIndicators_II;
#pragma warning disable 0169
	static Delegate GetCreateIndicators_IIHandler ()
	{
		if (cb_createIndicators_II is null)
			cb_createIndicators_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_CreateIndicators_II);
		return cb_createIndicators_II;
	}

	static void n_CreateIndicators_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.CreateIndicators (p0, p1);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='createIndicators' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
	[Register ("createIndicators", "(II)V", "GetCreateIndicators_IIHandler")]
	public unsafe virtual void CreateIndicators (int p0, int p1)
	{
		// Both ints are copied into the array in order; no object handles are involved.
		const string __id = "createIndicators.(II)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			__args [1] = new global::Java.Interop.JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the getSnapPosition callback, keyed by its layout manager parameter type.
	/// </summary>
	static Delegate? cb_getSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_;
#pragma warning disable 0169
	static Delegate GetGetSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_Handler ()
	{
		if (cb_getSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_ is null)
			cb_getSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_I) n_GetSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_);
		return cb_getSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_;
	}

	/// <summary>
	/// The only callback here that returns a primitive: the managed override's int goes back to
	/// Java as is.
	/// </summary>
	static int n_GetSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_ (IntPtr jnienv, IntPtr native__this, IntPtr native_layoutManager)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// The layout manager reference stays owned by the Java caller, hence DoNotTransfer.
		var layoutManager = global::Java.Lang.Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager> (native_layoutManager, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		int __ret = __this.GetSnapPosition (layoutManager);
		return __ret;
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='getSnapPosition' and count(parameter)=1 and parameter[1][@type='androidx.recyclerview.widget.RecyclerView.LayoutManager']]"
	[Register ("getSnapPosition", "(Landroidx/recyclerview/widget/RecyclerView$LayoutManager;)I", "GetGetSnapPosition_Landroidx_recyclerview_widget_RecyclerView_LayoutManager_Handler")]
	public unsafe virtual int GetSnapPosition (global::AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager? layoutManager)
	{
		const string __id = "getSnapPosition.(Landroidx/recyclerview/widget/RecyclerView$LayoutManager;)I";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue ((layoutManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) layoutManager).Handle);
			// The Java int comes back directly, so there is no returned reference to take over.
			var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
			return __rm;
		} finally {
			// Keeps the layout manager wrapper alive until Java has finished with its handle.
			global::System.GC.KeepAlive (layoutManager);
		}
	}

	/// <summary>
	/// Cache for the initialize callback taking a Config.
	/// </summary>
	static Delegate? cb_initialize_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
	static Delegate GetInitialize_Lme_dordavan_circleindicator_Config_Handler ()
	{
		if (cb_initialize_Lme_dordavan_circleindicator_Config_ is null)
			cb_initialize_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Initialize_Lme_dordavan_circleindicator_Config_);
		return cb_initialize_Lme_dordavan_circleindicator_Config_;
	}

	static void n_Initialize_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// Finds the Config wrapper for the Java argument without taking ownership of its
		// reference.
		var p0 = global::Java.Lang.Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.Initialize (p0);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='initialize' and count(parameter)=1 and parameter[1][@type='me.dordavan.circleindicator.Config']]"
	[Register ("initialize", "(Lme/dordavan/circleindicator/Config;)V", "GetInitialize_Lme_dordavan_circleindicator_Config_Handler")]
	public unsafe virtual void Initialize (global::ME.Dordavan.Circleindicator.Config? p0)
	{
		const string __id = "initialize.(Lme/dordavan/circleindicator/Config;)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			// A null config becomes a zero handle; the finally block keeps the wrapper alive until
			// the call ends.
			__args [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			global::System.GC.KeepAlive (p0);
		}
	}

	/// <summary>
	/// Cache for the one-int overload of tintIndicator.
	/// </summary>
	static Delegate? cb_tintIndicator_I;
#pragma warning disable 0169
	static Delegate GetTintIndicator_IHandler ()
	{
		if (cb_tintIndicator_I is null)
			cb_tintIndicator_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_TintIndicator_I);
		return cb_tintIndicator_I;
	}

	static void n_TintIndicator_I (IntPtr jnienv, IntPtr native__this, int p0)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.TintIndicator (p0);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='tintIndicator' and count(parameter)=1 and parameter[1][@type='int']]"
	[Register ("tintIndicator", "(I)V", "GetTintIndicator_IHandler")]
	public unsafe virtual void TintIndicator (int p0)
	{
		const string __id = "tintIndicator.(I)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the two-int overload, kept apart from the one-int one by signature.
	/// </summary>
	static Delegate? cb_tintIndicator_II;
#pragma warning disable 0169
	static Delegate GetTintIndicator_IIHandler ()
	{
		if (cb_tintIndicator_II is null)
			cb_tintIndicator_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_TintIndicator_II);
		return cb_tintIndicator_II;
	}

	static void n_TintIndicator_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.TintIndicator (p0, p1);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='tintIndicator' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
	[Register ("tintIndicator", "(II)V", "GetTintIndicator_IIHandler")]
	public unsafe virtual void TintIndicator (int p0, int p1)
	{
		// Arguments go in signature order, first p0 then p1.
		const string __id = "tintIndicator.(II)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
			__args [1] = new global::Java.Interop.JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the protected addIndicator callback; protected members get callbacks too, so a
	/// managed subclass can override them.
	/// </summary>
	static Delegate? cb_addIndicator_I;
#pragma warning disable 0169
	static Delegate GetAddIndicator_IHandler ()
	{
		if (cb_addIndicator_I is null)
			cb_addIndicator_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_AddIndicator_I);
		return cb_addIndicator_I;
	}

	static void n_AddIndicator_I (IntPtr jnienv, IntPtr native__this, int orientation)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// Forwards to the protected virtual method, so a subclass override changes what runs when
		// Java calls addIndicator on this object.
		__this.AddIndicator (orientation);
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='addIndicator' and count(parameter)=1 and parameter[1][@type='int']]"
	[Register ("addIndicator", "(I)V", "GetAddIndicator_IHandler")]
	protected unsafe virtual void AddIndicator (int orientation)
	{
		const string __id = "addIndicator.(I)V";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue (orientation);
			// The argument is a plain int, so nothing needs keeping alive.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
		}
	}

	static Delegate? cb_changeIndicatorBackground;
#pragma warning disable 0169
	/// <summary>
	/// Same lazy caching for a callback with no arguments and no result.
	/// </summary>
	static Delegate GetChangeIndicatorBackgroundHandler ()
	{
		if (cb_changeIndicatorBackground is null)
			cb_changeIndicatorBackground = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ChangeIndicatorBackground);
		return cb_changeIndicatorBackground;
	}

	static void n_ChangeIndicatorBackground (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		__this.ChangeIndicatorBackground ();
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='changeIndicatorBackground' and count(parameter)=0]"
	[Register ("changeIndicatorBackground", "()V", "GetChangeIndicatorBackgroundHandler")]
	protected unsafe virtual void ChangeIndicatorBackground ()
	{
		const string __id = "changeIndicatorBackground.()V";
		try {
			// No arguments, so null is passed for the argument array, as in the getter above.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		} finally {
		}
	}

	/// <summary>
	/// Cache for the createAnimatorIn callback, which returns an object to Java.
	/// </summary>
	static Delegate? cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
	static Delegate GetCreateAnimatorIn_Lme_dordavan_circleindicator_Config_Handler ()
	{
		if (cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_ is null)
			cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CreateAnimatorIn_Lme_dordavan_circleindicator_Config_);
		return cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_;
	}

	static IntPtr n_CreateAnimatorIn_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		var config = global::Java.Lang.Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_config, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// The override's Animator is turned into a local reference that Java takes over; a null
		// return becomes a zero handle.
		IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAnimatorIn (config));
		return __ret;
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='createAnimatorIn' and count(parameter)=1 and parameter[1][@type='me.dordavan.circleindicator.Config']]"
	[Register ("createAnimatorIn", "(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", "GetCreateAnimatorIn_Lme_dordavan_circleindicator_Config_Handler")]
	protected unsafe virtual global::Android.Animation.Animator? CreateAnimatorIn (global::ME.Dordavan.Circleindicator.Config? config)
	{
		const string __id = "createAnimatorIn.(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// Takes ownership of the returned local reference; a zero handle from Java gives null.
			return global::Java.Lang.Object.GetObject<global::Android.Animation.Animator> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		} finally {
			// The Config wrapper is kept alive because Java reads its handle during the call.
			global::System.GC.KeepAlive (config);
		}
	}

	/// <summary>
	/// Cache for createAnimatorOut, kept separate from createAnimatorIn though both share one
	/// parameter shape.
	/// </summary>
	static Delegate? cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
	static Delegate GetCreateAnimatorOut_Lme_dordavan_circleindicator_Config_Handler ()
	{
		if (cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_ is null)
			cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CreateAnimatorOut_Lme_dordavan_circleindicator_Config_);
		return cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_;
	}

	static IntPtr n_CreateAnimatorOut_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
	{
		var __this = global::Java.Lang.Object.GetObject<ME.Dordavan.Circleindicator.CircleIndicator2> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		var config = global::Java.Lang.Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_config, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// Same return handling as createAnimatorIn: a new local reference for Java, or a zero
		// handle for null.
		IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAnimatorOut (config));
		return __ret;
	}
#pragma warning restore 0169

	// Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator2']/method[@name='createAnimatorOut' and count(parameter)=1 and parameter[1][@type='me.dordavan.circleindicator.Config']]"
	[Register ("createAnimatorOut", "(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", "GetCreateAnimatorOut_Lme_dordavan_circleindicator_Config_Handler")]
	protected unsafe virtual global::Android.Animation.Animator? CreateAnimatorOut (global::ME.Dordavan.Circleindicator.Config? config)
	{
		const string __id = "createAnimatorOut.(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// Ownership of Java's local reference passes to the wrapper lookup, which yields null
			// for a zero handle.
			return global::Java.Lang.Object.GetObject<global::Android.Animation.Animator> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
		} finally {
			// Guard keeps the Config wrapper reachable until Java returns.
			global::System.GC.KeepAlive (config);
		}
	}

	}
}
