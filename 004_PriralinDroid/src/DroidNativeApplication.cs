/*
 * Android process entry point: OnCreate initialises the theme, reactive extensions, the MAUI
 * platform and the map libraries, then hands a DroidApplication built on this context to Startup.
 * The class also owns an app-wide ViewModelStore.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Lifecycle;
using Priralin.Droid.Services.SmsVerification;
using MapsExtended;
using MapsExtended.Google;
using Microsoft.Maui.ApplicationModel;
using Tormelia.Core.Extended;
using Tormelia.Droid.Extended;
using Tormelia.Droid.Extended.RxPlatformExtensions;

namespace Priralin.Droid
{
    [Application(Theme = "@style/AppTheme", Debuggable = false)]
    public class DroidNativeApplication : Application, IViewModelStoreOwner
    {
        public ViewModelStore ViewModelStore { get; } = new ViewModelStore();

        public DroidNativeApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            ThemeManager.Init(this);
            RxAppEx.Init();
            Platform.Init(this);
            MapsInit.Init(this);
            // Kept after the platform and map setup, because services registered by
            // DroidApplication use MAUI and map types.
            Startup.Init(new DroidApplication(this));
        }

        public override void OnTerminate() 
        {
            base.OnTerminate();
            // Wait blocks termination until the cache shutdown finishes; only then is the SMS
            // verification state cleared.
            Akavache.BlobCache.Shutdown().Wait();
            DefaultSmsVerification.Clear();
        }
    }

    public static class MapsInit
    {
        public static void Init(Context context)
        {
            GoogleMaps.GoogleMaps.Init();
            MapsExtendedGoogle.Init();
        }
    }
}
