/*
 * Wraps the Java view class me.dordavan.circleindicator.CircleIndicator3, an Android LinearLayout,
 * so .NET code can construct it and call its methods through JNI. Each constructor creates the
 * Java object for the runtime type, unless the object already has a Java handle. Each public or
 * protected method packs its arguments into a stack-allocated JNI argument array and calls the
 * Java method by its name and signature through the shared _members table. Each method also has a
 * cached delegate and a static n_ callback. When Java code calls the method on a managed subclass,
 * the callback finds the managed peer from the raw handle and calls the C# virtual, so C#
 * overrides take effect.
 */
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Interop;
using System;
using Object = Java.Lang.Object;

namespace ME.Dordavan.Circleindicator
{
    /// <summary>
    /// The Register attribute binds this type to the Java class name, and DoNotGenerateAcw tells
    /// the build that the Java class already exists, so no Java callable wrapper is produced for
    /// this type.
    /// </summary>
    [Register ("me/dordavan/circleindicator/CircleIndicator3", DoNotGenerateAcw = true)]
    public class CircleIndicator3: Android.Widget.LinearLayout
    {
        /// <summary>
        /// The runtime uses this constructor to wrap a Java object that already exists; the
        /// transfer flag says whether this peer takes over the given JNI reference or leaves it
        /// alone.
        /// </summary>
        protected CircleIndicator3(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The Register attribute maps this constructor to the Java constructor with signature
        /// (Context), which is how Java-side creation is matched to it.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;)V", "")]
        public unsafe CircleIndicator3(Android.Content.Context context) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The handle is already set when the runtime built this peer around an existing Java
            // object, so the body returns early and does not create a second Java instance.
            if (Handle != IntPtr.Zero) return;
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // A null context is passed to Java as a null reference (IntPtr.Zero) and not
                // dereferenced.
                __args [0] = new JniArgumentValue((context == null) ? IntPtr.Zero : ((Object) context).Handle);
                // Passing GetType() creates an instance of the Java class that matches the runtime
                // type, so a managed subclass gets its own Java subclass and not a plain
                // CircleIndicator3.
                JniObjectReference __r = _members.InstanceMethods.StartCreateInstance("(Landroid/content/Context;)V", GetType(), __args);
                // SetHandle takes ownership of the local reference from StartCreateInstance and
                // ties this managed object to the new Java object before the Java constructor
                // runs.
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                // Only this call runs the Java constructor body, so the handle from SetHandle must
                // already be in place for any callbacks the constructor makes into managed
                // overrides.
                _members.InstanceMethods.FinishCreateInstance("(Landroid/content/Context;)V", this, __args);
            }
            finally
            {
                // Keeps the managed context wrapper reachable until the JNI calls finish, so its
                // handle stays valid while Java is still using it.
                GC.KeepAlive(context);
            }
        }

        /// <summary>
        /// This overload takes an AttributeSet, such as the one from layout inflation, and follows
        /// the same create, set handle, finish order as the Context-only constructor.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
        public unsafe CircleIndicator3(Android.Content.Context context, IAttributeSet attrs) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Same early return as the other constructors, for a peer that already has a Java
            // object.
            if (Handle != IntPtr.Zero) return;
            try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Object) context).Handle);
			__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((Object) attrs).Handle);
			JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
		} finally {
			GC.KeepAlive (context);
			GC.KeepAlive (attrs);
		}
        }

        /// <summary>
        /// Adds a default style attribute; the int goes to Java unchanged.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
        public unsafe CircleIndicator3(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero) return;
            try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Object) context).Handle);
			__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((Object) attrs).Handle);
			// Primitive arguments are passed by value, so only the object arguments need
			// GC.KeepAlive in the finally block.
			__args [2] = new JniArgumentValue (defStyleAttr);
			JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
		} finally {
			GC.KeepAlive (context);
			GC.KeepAlive (attrs);
		}            
        }

        /// <summary>
        /// Adds a default style resource on top of the style attribute; otherwise it matches the
        /// three-argument overload step for step.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "")]
        public unsafe CircleIndicator3(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) 
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero) return;
            try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [4];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Object) context).Handle);
			__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((Object) attrs).Handle);
			__args [2] = new JniArgumentValue (defStyleAttr);
			__args [3] = new JniArgumentValue (defStyleRes);
			JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;II)V", this, __args);
		} finally {
			GC.KeepAlive (context);
			GC.KeepAlive (attrs);
		}
        }

        /// <summary>
        /// Caches the delegate that Java uses to call back into managed code for
        /// getAdapterDataObserver; it stays null until the first request.
        /// </summary>
        private static Delegate cb_getAdapterDataObserver;
#pragma warning disable 0169
		/// <summary>
		/// Creates the JNI delegate on first use and returns the same instance after that. The
		/// Register attribute on the property names this method, so the runtime finds it by name.
		/// </summary>
		static Delegate GetGetAdapterDataObserverHandler ()
		{
			if (cb_getAdapterDataObserver == null)
				cb_getAdapterDataObserver = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAdapterDataObserver);
			return cb_getAdapterDataObserver;
		}

		/// <summary>
		/// Entry point when Java calls getAdapterDataObserver on an object whose peer is a managed
		/// subclass; it looks up the existing peer without taking ownership of the handle.
		/// </summary>
		static IntPtr n_GetAdapterDataObserver (IntPtr jnienv, IntPtr native__this)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result becomes a new local JNI reference for the Java caller, so a C#
			// override of AdapterDataObserver is what Java receives.
			return JNIEnv.ToLocalJniHandle (__this.AdapterDataObserver);
		}
#pragma warning restore 0169

		/// <summary>
		/// Read-only property backed by the Java getter; virtual so a subclass can supply its own
		/// observer, which Java then reaches through the callback above.
		/// </summary>
		public virtual unsafe global::AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver AdapterDataObserver {
            // Metadata.xml XPath method reference: path="/api/package[@name='me.dordavan.circleindicator']/class[@name='CircleIndicator3']/method[@name='getAdapterDataObserver' and count(parameter)=0]"
            [Register ("getAdapterDataObserver", "()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver;", "GetGetAdapterDataObserverHandler")]
			get {
				try {
					// For an instance of a managed subclass, the Java.Interop member table calls
					// this class's Java implementation directly. This lets a C# override call base
					// without looping back into itself through Java.
					JniObjectReference _result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getAdapterDataObserver.()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver;", this, null);
					// GetObject takes over the returned local reference (TransferLocalRef), so the
					// caller has no JNI reference left to release.
					return Object.GetObject<global::AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver> (_result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

        /// <summary>
        /// Lazily filled delegate cache for animatePageSelected; the handler below builds it once
        /// from n_AnimatePageSelected_I.
        /// </summary>
        private static Delegate cb_animatePageSelected_I;
#pragma warning disable 0169
		static Delegate GetAnimatePageSelected_IHandler ()
		{
			if (cb_animatePageSelected_I == null)
				cb_animatePageSelected_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_AnimatePageSelected_I);
			return cb_animatePageSelected_I;
		}

		/// <summary>
		/// Java-to-managed path for animatePageSelected: find the peer, then make a virtual call so
		/// any C# override runs.
		/// </summary>
		static void n_AnimatePageSelected_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AnimatePageSelected (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards the int argument to Java animatePageSelected(int) unchanged; no range check is
		/// done on the managed side.
		/// </summary>
		[Register ("animatePageSelected", "(I)V", "GetAnimatePageSelected_IHandler")]
		public virtual unsafe void AnimatePageSelected (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// The member key joins the Java name and JNI signature with a dot, and the member
				// table uses that key to find and cache the method ID.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("animatePageSelected.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the one-argument changeIndicatorResource overload, kept apart from
		/// the two-argument one because the JNI signatures differ.
		/// </summary>
		static Delegate cb_changeIndicatorResource_I;
#pragma warning disable 0169
		static Delegate GetChangeIndicatorResource_IHandler ()
		{
			if (cb_changeIndicatorResource_I == null)
				cb_changeIndicatorResource_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_ChangeIndicatorResource_I);
			return cb_changeIndicatorResource_I;
		}

		static void n_ChangeIndicatorResource_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ChangeIndicatorResource (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java changeIndicatorResource(int); its (I)V signature picks this overload over
		/// (II)V.
		/// </summary>
		[Register ("changeIndicatorResource", "(I)V", "GetChangeIndicatorResource_IHandler")]
		public virtual unsafe void ChangeIndicatorResource (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("changeIndicatorResource.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for changeIndicatorResource(int, int), built with the two-int marshal
		/// delegate type.
		/// </summary>
		static Delegate cb_changeIndicatorResource_II;
#pragma warning disable 0169
		static Delegate GetChangeIndicatorResource_IIHandler ()
		{
			if (cb_changeIndicatorResource_II == null)
				cb_changeIndicatorResource_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_ChangeIndicatorResource_II);
			return cb_changeIndicatorResource_II;
		}

		static void n_ChangeIndicatorResource_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ChangeIndicatorResource (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes both ints to Java in the same order, p0 then p1; swapping them would reach a
		/// different parameter on the Java side.
		/// </summary>
		[Register ("changeIndicatorResource", "(II)V", "GetChangeIndicatorResource_IIHandler")]
		public virtual unsafe void ChangeIndicatorResource (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("changeIndicatorResource.(II)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for createIndicators(int, int).
		/// </summary>
		static Delegate cb_createIndicators_II;
#pragma warning disable 0169
		static Delegate GetCreateIndicators_IIHandler ()
		{
			if (cb_createIndicators_II == null)
				cb_createIndicators_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_CreateIndicators_II);
			return cb_createIndicators_II;
		}

		static void n_CreateIndicators_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.CreateIndicators (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards both ints to Java createIndicators(int, int), whose result is void; a managed
		/// override can replace it, and Java callers reach that override through
		/// n_CreateIndicators_II.
		/// </summary>
		[Register ("createIndicators", "(II)V", "GetCreateIndicators_IIHandler")]
		public virtual unsafe void CreateIndicators (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("createIndicators.(II)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for initialize(Config); the long names encode the JNI parameter type so
		/// overloads do not clash.
		/// </summary>
		static Delegate cb_initialize_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
		static Delegate GetInitialize_Lme_dordavan_circleindicator_Config_Handler ()
		{
			if (cb_initialize_Lme_dordavan_circleindicator_Config_ == null)
				cb_initialize_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Initialize_Lme_dordavan_circleindicator_Config_);
			return cb_initialize_Lme_dordavan_circleindicator_Config_;
		}

		static void n_Initialize_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Config argument from Java is wrapped without taking ownership, because the JNI
			// reference belongs to the Java caller.
			global::ME.Dordavan.Circleindicator.Config p0 = Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Initialize (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes a Config wrapper to Java initialize; a null config is sent as a Java null, not
		/// rejected here.
		/// </summary>
		[Register ("initialize", "(Lme/dordavan/circleindicator/Config;)V", "GetInitialize_Lme_dordavan_circleindicator_Config_Handler")]
		public virtual unsafe void Initialize (global::ME.Dordavan.Circleindicator.Config p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("initialize.(Lme/dordavan/circleindicator/Config;)V", this, __args);
			} finally {
				// Keeps the Config wrapper alive until the Java call returns, so its handle is not
				// released during the call.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for setViewPager(ViewPager2).
		/// </summary>
		static Delegate cb_setViewPager_Landroidx_viewpager2_widget_ViewPager2_;

#pragma warning disable 0169
		static Delegate GetSetViewPager_Landroidx_viewpager2_widget_ViewPager2_Handler ()
		{
			if (cb_setViewPager_Landroidx_viewpager2_widget_ViewPager2_ == null)
				cb_setViewPager_Landroidx_viewpager2_widget_ViewPager2_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetViewPager_Landroidx_viewpager2_widget_ViewPager2_);
			return cb_setViewPager_Landroidx_viewpager2_widget_ViewPager2_;
		}

		/// <summary>
		/// Wraps both the indicator and the ViewPager2 from their raw handles, without taking
		/// ownership, before calling the managed SetViewPager.
		/// </summary>
		static void n_SetViewPager_Landroidx_viewpager2_widget_ViewPager2_ (IntPtr jnienv, IntPtr native__this, IntPtr native_viewPager)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::AndroidX.ViewPager2.Widget.ViewPager2 viewPager = Object.GetObject<global::AndroidX.ViewPager2.Widget.ViewPager2> (native_viewPager, JniHandleOwnership.DoNotTransfer);
			__this.SetViewPager (viewPager);
		}
#pragma warning restore 0169

		/// <summary>
		/// Hands a ViewPager2 to the Java indicator; a null viewPager is passed through as a Java
		/// null.
		/// </summary>
		[Register ("setViewPager", "(Landroidx/viewpager2/widget/ViewPager2;)V", "GetSetViewPager_Landroidx_viewpager2_widget_ViewPager2_Handler")]
		public virtual unsafe void SetViewPager (global::AndroidX.ViewPager2.Widget.ViewPager2 viewPager)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((viewPager == null) ? IntPtr.Zero : ((Java.Lang.Object) viewPager).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setViewPager.(Landroidx/viewpager2/widget/ViewPager2;)V", this, __args);
			} finally {
				GC.KeepAlive (viewPager);
			}
		}

		/// <summary>
		/// Delegate cache for the one-argument tintIndicator overload.
		/// </summary>
		static Delegate cb_tintIndicator_I;
#pragma warning disable 0169
		static Delegate GetTintIndicator_IHandler ()
		{
			if (cb_tintIndicator_I == null)
				cb_tintIndicator_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_TintIndicator_I);
			return cb_tintIndicator_I;
		}

		static void n_TintIndicator_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TintIndicator (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java tintIndicator(int) with the value unchanged.
		/// </summary>
		[Register ("tintIndicator", "(I)V", "GetTintIndicator_IHandler")]
		public virtual unsafe void TintIndicator (int p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("tintIndicator.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for tintIndicator(int, int), separate from the single-int overload.
		/// </summary>
		static Delegate cb_tintIndicator_II;
#pragma warning disable 0169
		static Delegate GetTintIndicator_IIHandler ()
		{
			if (cb_tintIndicator_II == null)
				cb_tintIndicator_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_TintIndicator_II);
			return cb_tintIndicator_II;
		}

		static void n_TintIndicator_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.TintIndicator (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java tintIndicator(int, int); the JNI signature (II)V picks this overload.
		/// </summary>
		[Register ("tintIndicator", "(II)V", "GetTintIndicator_IIHandler")]
		public virtual unsafe void TintIndicator (int p0, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("tintIndicator.(II)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for the protected addIndicator(int).
		/// </summary>
		static Delegate cb_addIndicator_I;
#pragma warning disable 0169
		static Delegate GetAddIndicator_IHandler ()
		{
			if (cb_addIndicator_I == null)
				cb_addIndicator_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_AddIndicator_I);
			return cb_addIndicator_I;
		}

		static void n_AddIndicator_I (IntPtr jnienv, IntPtr native__this, int orientation)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AddIndicator (orientation);
		}
#pragma warning restore 0169

		/// <summary>
		/// Protected like the Java method, so only subclasses can call or override it; the
		/// orientation int goes to Java unchanged.
		/// </summary>
		[Register ("addIndicator", "(I)V", "GetAddIndicator_IHandler")]
		protected virtual unsafe void AddIndicator (int orientation)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (orientation);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("addIndicator.(I)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for changeIndicatorBackground(), which takes no arguments beyond the
		/// instance.
		/// </summary>
		static Delegate cb_changeIndicatorBackground;
#pragma warning disable 0169
		static Delegate GetChangeIndicatorBackgroundHandler ()
		{
			if (cb_changeIndicatorBackground == null)
				cb_changeIndicatorBackground = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ChangeIndicatorBackground);
			return cb_changeIndicatorBackground;
		}

		static void n_ChangeIndicatorBackground (IntPtr jnienv, IntPtr native__this)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ChangeIndicatorBackground ();
		}
#pragma warning restore 0169

		/// <summary>
		/// No argument array is allocated here; null is passed as the argument pointer because the
		/// Java signature is ()V.
		/// </summary>
		[Register ("changeIndicatorBackground", "()V", "GetChangeIndicatorBackgroundHandler")]
		protected virtual unsafe void ChangeIndicatorBackground ()
		{
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod ("changeIndicatorBackground.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate cache for createAnimatorIn(Config), which returns an object and so uses the
		/// L-returning marshal delegate type.
		/// </summary>
		static Delegate cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
		static Delegate GetCreateAnimatorIn_Lme_dordavan_circleindicator_Config_Handler ()
		{
			if (cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_ == null)
				cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CreateAnimatorIn_Lme_dordavan_circleindicator_Config_);
			return cb_createAnimatorIn_Lme_dordavan_circleindicator_Config_;
		}

		/// <summary>
		/// Java-to-managed path for createAnimatorIn: the C# method builds the Animator, and the
		/// result goes back to Java as a new local reference.
		/// </summary>
		static IntPtr n_CreateAnimatorIn_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::ME.Dordavan.Circleindicator.Config config = Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_config, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAnimatorIn (config));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Protected factory that returns the Java Animator for a given Config; a subclass can
		/// override it to supply its own Animator to the Java side.
		/// </summary>
		[Register ("createAnimatorIn", "(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", "GetCreateAnimatorIn_Lme_dordavan_circleindicator_Config_Handler")]
		protected virtual unsafe global::Android.Animation.Animator CreateAnimatorIn (global::ME.Dordavan.Circleindicator.Config config)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((Java.Lang.Object) config).Handle);
				JniObjectReference _result = _members.InstanceMethods.InvokeVirtualObjectMethod ("createAnimatorIn.(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", this, __args);
				// Takes over the returned local reference and returns the managed Animator
				// wrapper.
				return Object.GetObject<global::Android.Animation.Animator> (_result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (config);
			}
		}

		/// <summary>
		/// Delegate cache for createAnimatorOut(Config), matching createAnimatorIn.
		/// </summary>
		static Delegate cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_;
#pragma warning disable 0169
		static Delegate GetCreateAnimatorOut_Lme_dordavan_circleindicator_Config_Handler ()
		{
			if (cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_ == null)
				cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CreateAnimatorOut_Lme_dordavan_circleindicator_Config_);
			return cb_createAnimatorOut_Lme_dordavan_circleindicator_Config_;
		}

		static IntPtr n_CreateAnimatorOut_Lme_dordavan_circleindicator_Config_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
		{
			CircleIndicator3 __this = Object.GetObject<CircleIndicator3> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::ME.Dordavan.Circleindicator.Config config = Object.GetObject<global::ME.Dordavan.Circleindicator.Config> (native_config, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateAnimatorOut (config));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same call and ownership handling as CreateAnimatorIn, but it calls the Java
		/// createAnimatorOut method.
		/// </summary>
		[Register ("createAnimatorOut", "(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", "GetCreateAnimatorOut_Lme_dordavan_circleindicator_Config_Handler")]
		protected virtual unsafe global::Android.Animation.Animator CreateAnimatorOut (global::ME.Dordavan.Circleindicator.Config config)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((Java.Lang.Object) config).Handle);
				JniObjectReference _result = _members.InstanceMethods.InvokeVirtualObjectMethod ("createAnimatorOut.(Lme/dordavan/circleindicator/Config;)Landroid/animation/Animator;", this, __args);
				return Object.GetObject<global::Android.Animation.Animator> (_result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (config);
			}
		}

        /// <summary>
        /// Exposes the JNI class reference for the Java class, taken from the shared member table.
        /// </summary>
        internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// One table per type, shared by all instances, that caches the Java class and method IDs
		/// used by every call in this class.
		/// </summary>
		static readonly JniPeerMembers _members = new Android.Runtime.XAPeerMembers ("me/dordavan/circleindicator/CircleIndicator3", typeof (CircleIndicator3));
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			get { return _members.ManagedPeerType; }
		}
    }
}
