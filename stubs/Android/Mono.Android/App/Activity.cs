// Stand-in for Android.App: Application, Activity (with its Window and decor view), the manifest attributes,
// and the IBinder window token. Activities get their lifecycle calls from the host (AndroidStandIn's activity
// stack), in Android's order; StartActivity/StartActivityForResult/Finish/SetResult move between screens
// through it, and results come back through OnActivityResult.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 4,
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Label { get; set; }
        public bool MainLauncher { get; set; }
        public string? Icon { get; set; }
        public string? RoundIcon { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public string? Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string? Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string? Label { get; set; }
        public string? Icon { get; set; }
        public string? Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public string? Name { get; set; }
    }

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        private static Application? _current;

        public Application() : base(null) => Attach();

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => Attach();

        /// <summary>The application context. Android always has one; if the host made none, a plain one is made.</summary>
        public static Context Context => Current;

        internal static Application Current
        {
            get
            {
                if (_current == null)
                {
                    lock (typeof(Application))
                    {
                        _current ??= new Application();
                    }
                }

                return _current;
            }
        }

        private void Attach()
        {
            AttachBaseContext(new ContextImpl(this));
            _current = this;
        }

        public virtual void OnCreate()
        {
        }

        private readonly List<IActivityLifecycleCallbacks> _activityCallbacks = new();

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_activityCallbacks)
            {
                _activityCallbacks.Add(callback);
            }
        }

        internal void DispatchActivityLifecycle(Action<IActivityLifecycleCallbacks> dispatch)
        {
            lock (_activityCallbacks)
            {
                _activityCallbacks.ToList().ForEach(dispatch);
            }
        }

        /// <summary>Told from Activity.OnCreate and OnResume (the base methods), as Android does.</summary>
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            /// <summary>
            /// Android's ActivityLifecycleCallbacks also declares started, paused, stopped,
            /// save-instance-state and destroyed callbacks, but this stub declares and dispatches
            /// only these two.
            /// </summary>
            void OnActivityCreated(Activity activity, Bundle? savedInstanceState);
            void OnActivityResumed(Activity activity);
        }

        public virtual void OnTerminate()
        {
        }

        public virtual void OnLowMemory()
        {
        }
    }

    [Register("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : ContextWrapper
    {
        private Resources.Theme? _theme;

        public ContextThemeWrapper() : base(null)
        {
        }

        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override Resources.Theme Theme => _theme ??= Resources.NewTheme();

        /// <summary>
        /// This stub ignores the resource, so Theme stays whatever Resources.NewTheme gave, whereas
        /// Android applies the given theme resource to the context.
        /// </summary>
        public virtual void SetTheme(int resid)
        {
        }
    }

    /// <summary>The states the host moves an activity through.</summary>
    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public class Activity : ContextThemeWrapper
    {
        private bool _called;
        private bool _menuPending;
        private Menu? _optionsMenu;
        private string? _title;

        public Activity()
        {
            Attach();
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Attach();
        }

        private void Attach()
        {
            AttachBaseContext(((ContextWrapper)Application.Current).BaseContext!);
            Window = new Window(this);
            _title = (GetType().GetCustomAttributes(typeof(ActivityAttribute), true).FirstOrDefault() as ActivityAttribute)?.Label is { } label
                ? label.StartsWith('@') ? Resources.ResolveText(label) : label
                : null;
        }

        public Application Application => Application.Current;

        public Intent? Intent { get; set; }

        public Window Window { get; private set; } = null!;

        public string? Title
        {
            get => _title;
            // This stub only stores the text, whereas Android's setTitle also calls
            // onTitleChanged, which updates the window's title.
            set => _title = value;
        }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        public bool IsChangingConfigurations { get; internal set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new(this);

        /// <summary>Not Android API: where the host has this activity.</summary>
        internal ActivityState State { get; set; }

        /// <summary>Not Android API: the options menu as last built, or null before it is.</summary>
        internal IMenu? OptionsMenu => _optionsMenu;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent? ResultData { get; private set; }

        public override void StartActivity(Intent intent) => StartActivityForResult(intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Activities.Start(this, intent, requestCode);

        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent? fillInIntent, [GeneratedEnum] ActivityFlags flagsMask, [GeneratedEnum] ActivityFlags flagsValues, int extraFlags)
        {
            // This stub starts the sender's wrapped Intent as an activity, copies over only the
            // fill-in extras, and ignores flagsMask, flagsValues and extraFlags. Android sends the
            // IntentSender itself, merges the fill-in intent by Intent.fillIn rules and applies
            // the masked flags.
            var toStart = new Intent(intent.Intent);
            if (fillInIntent?.Extras != null)
            {
                toStart.PutExtras(fillInIntent.Extras);
            }

            StartActivityForResult(toStart, requestCode);
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent? data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }

            IsFinishing = true;
            AndroidHost.Activities.Finish(this);
        }

        public void Recreate() => AndroidHost.Activities.RecreateLater(this);

        /// <summary>Not Android API: what SetTaskDescription was last given.</summary>
        internal ActivityManager.TaskDescription? CurrentTaskDescription { get; private set; }

        public void SetTaskDescription(ActivityManager.TaskDescription? taskDescription) => CurrentTaskDescription = taskDescription;

        public void RunOnUiThread(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public virtual void SetContentView(int layoutResID)
        {
            var content = Window.Content;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public virtual void SetContentView(View view)
        {
            var content = Window.Content;
            content.RemoveAllViews();
            content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public View? FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T? FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void InvalidateOptionsMenu()
        {
            if (_menuPending)
            {
                return;
            }

            _menuPending = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                _menuPending = false;
                if (State != ActivityState.Destroyed)
                {
                    BuildOptionsMenu();
                }
            });
        }

        private void BuildOptionsMenu()
        {
            var menu = new Menu(this);
            var show = OnCreateOptionsMenu(menu);
            show |= DispatchCreateOptionsMenu(menu);
            if (show)
            {
                show = OnPrepareOptionsMenu(menu);
                show |= DispatchPrepareOptionsMenu(menu);
            }

            _optionsMenu = show ? menu : null;
        }

        internal virtual bool DispatchCreateOptionsMenu(IMenu menu) => false;

        internal virtual bool DispatchPrepareOptionsMenu(IMenu menu) => false;

        internal virtual bool DispatchOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Not Android API: a tap on an options menu item, as the action bar would deliver it.</summary>
        internal bool PerformOptionsItemClick(int itemId)
        {
            var item = _optionsMenu?.FindItem(itemId) as MenuItem ?? throw new InvalidOperationException($"The options menu has no item 0x{itemId:x}");
            if (!item.IsVisible)
            {
                throw new InvalidOperationException($"Menu item 0x{itemId:x} is not visible");
            }

            return item.Invoke(i => OnOptionsItemSelected(i) || DispatchOptionsItemSelected(i));
        }

        /// <summary>Not Android API: the action bar's home/up button.</summary>
        internal bool PerformHomeClick()
        {
            var menu = new Menu(this);
            var home = menu.Add(0, Android.Resource.Id.Home, 0, null);
            return OnOptionsItemSelected(home) || DispatchOptionsItemSelected(home);
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnLowMemory()
        {
        }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
            _called = true;
            Application.DispatchActivityLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnPostCreate(Bundle? savedInstanceState) => _called = true;

        protected virtual void OnStart() => _called = true;

        protected virtual void OnRestart() => _called = true;

        /// <summary>
        /// This stub's body is empty, so no view state comes back, whereas Android's base method
        /// restores the window's view hierarchy state from the bundle.
        /// </summary>
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
            _called = true;
            Application.DispatchActivityLifecycle(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPostResume() => _called = true;

        protected virtual void OnPause() => _called = true;

        /// <summary>
        /// This stub's body is empty, so nothing is written to outState, whereas Android's base
        /// method saves the window's view hierarchy state into it.
        /// </summary>
        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnStop() => _called = true;

        protected virtual void OnDestroy() => _called = true;

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent? data)
        {
        }

        protected virtual void OnNewIntent(Intent? intent)
        {
        }

        // Called by the host, in Android's order. Each checks that the subclass called the base method, as Android
        // does (SuperNotCalledException), and reports the lifecycle event around the callback as AndroidX does.
        internal void PerformCreate(Bundle? state)
        {
            Call(() => OnCreate(state), "onCreate");
            State = ActivityState.Created;
            AfterLifecycleCallback(ActivityState.Created);
        }

        internal void PerformPostCreate(Bundle? state) => Call(() => OnPostCreate(state), "onPostCreate");

        internal void PerformStart()
        {
            Call(OnStart, "onStart");
            State = ActivityState.Started;
            AfterLifecycleCallback(ActivityState.Started);
        }

        internal void PerformRestart()
        {
            Call(OnRestart, "onRestart");
            PerformStart();
        }

        internal void PerformRestoreInstanceState(Bundle state) => OnRestoreInstanceState(state);

        internal void PerformResume()
        {
            Call(OnResume, "onResume");
            State = ActivityState.Resumed;
            AfterLifecycleCallback(ActivityState.Resumed);
            Call(OnPostResume, "onPostResume");
            if (_optionsMenu == null)
            {
                InvalidateOptionsMenu();
            }
        }

        internal void PerformPause()
        {
            BeforeLifecycleCallback(ActivityState.Paused);
            Call(OnPause, "onPause");
            State = ActivityState.Paused;
        }

        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);

        internal void PerformStop()
        {
            BeforeLifecycleCallback(ActivityState.Stopped);
            Call(OnStop, "onStop");
            State = ActivityState.Stopped;
        }

        internal void PerformDestroy()
        {
            BeforeLifecycleCallback(ActivityState.Destroyed);
            Call(OnDestroy, "onDestroy");
            State = ActivityState.Destroyed;
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent? data) => OnActivityResult(requestCode, resultCode, data);

        internal void PerformNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }

        internal virtual void AfterLifecycleCallback(ActivityState state)
        {
        }

        internal virtual void BeforeLifecycleCallback(ActivityState state)
        {
        }

        /// <summary>What a config change hands to the next instance (ComponentActivity keeps its ViewModelStore).</summary>
        internal virtual object? RetainNonConfiguration() => null;

        internal virtual void RestoreNonConfiguration(object? retained)
        {
        }

        private void Call(Action callback, string name)
        {
            _called = false;
            callback();
            if (!_called)
            {
                throw new SuperNotCalledException($"Activity {GetType().Name} did not call through to super.{name}()");
            }
        }
    }

    public class SuperNotCalledException : Android.Util.AndroidRuntimeException
    {
        public SuperNotCalledException(string? message) : base(message)
        {
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    /// <summary>An activity's or dialog's window: a decor view holding the content frame.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            var decor = new FrameLayout(context);
            Content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            decor.AddView(Content, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            decor.AttachedWindow = this;
            DecorView = decor;
        }

        public View DecorView { get; }

        internal FrameLayout Content { get; }

        internal IBinder Token { get; } = new Binder();

        public float DimAmount { get; private set; } = 0.6f;

        public SoftInput SoftInputMode { get; private set; }

        public void SetDimAmount(float amount) => DimAmount = amount;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }
}
