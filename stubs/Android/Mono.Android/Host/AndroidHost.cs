// Not Android: the host's handle on the stand-in, doing what the Android system does for an app. It starts the
// application, launches activities and moves them through their lifecycle (and between screens when the app
// calls StartActivity/Finish), re-creates them on a configuration change, runs the main looper, and lets the host
// act like a user: tap and long-press views, press back or the action bar's home button, pick menu items, press
// dialog buttons, and read what is shown (toasts, dialogs, popups, started intents, log lines).
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using ReactiveUI;
using Splat;

namespace AndroidStandIn
{
    public static class AndroidHost
    {
        private static readonly List<Toast> ToastList = new();
        private static readonly List<Dialog> DialogList = new();
        private static readonly List<PopupMenu> PopupList = new();
        private static readonly List<(LogPriority Priority, string Tag, string Message)> LogList = new();

        public static string PackageName { get; set; } = "com.standin.app";

        /// <summary>The app's private data folder (shared_prefs/ lives here).</summary>
        public static string DataDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "android-data");

        internal static ActivityStack Activities { get; } = new();

        /// <summary>What PackageManagerCompat.GetUnusedAppRestrictionsStatus reports (UnusedAppRestrictionsConstants; API 31 default).</summary>
        public static int UnusedAppRestrictionsStatus { get; set; } = 5;

        public static Application Application => Application.Current;

        /// <summary>The device's configuration, which every context's Resources reports (UiMode: night mode).</summary>
        public static Android.Content.Res.Configuration Configuration => Android.Content.Res.Resources.System.Configuration;

        public static IReadOnlyList<Toast> Toasts
        {
            get
            {
                lock (ToastList)
                {
                    return ToastList.ToList();
                }
            }
        }

        public static Toast? LastToast => Toasts.LastOrDefault();

        /// <summary>Dialogs now showing, oldest first.</summary>
        public static IReadOnlyList<Dialog> Dialogs => DialogList.ToList();

        /// <summary>Popup menus now showing.</summary>
        public static IReadOnlyList<PopupMenu> Popups => PopupList.ToList();

        /// <summary>Every intent the app asked to start, explicit or not, in order.</summary>
        public static IReadOnlyList<Intent> StartedIntents => Activities.Started;

        /// <summary>The activities, bottom of the back stack first.</summary>
        public static IReadOnlyList<Activity> BackStack => Activities.All;

        public static Activity? CurrentActivity => Activities.Top;

        public static IReadOnlyList<(LogPriority Priority, string Tag, string Message)> LogEntries
        {
            get
            {
                lock (LogList)
                {
                    return LogList.ToList();
                }
            }
        }

        /// <summary>Adds a part's Resources folder to the ones copied next to the program.</summary>
        public static void AddResources(string package, string directory) => ResourceTable.AddDirectory(package, directory);

        /// <summary>Makes the application object and calls its OnCreate, on the main looper.</summary>
        public static TApp StartApplication<TApp>(Func<TApp> create) where TApp : Application
        {
            _ = Looper.MainLooper;
            TApp app = null!;
            RunOnMain(() =>
            {
                app = create();
                app.OnCreate();
            });
            return app;
        }

        /// <summary>Starts an activity as the launcher would and runs the main looper until it is resumed.</summary>
        public static TActivity Launch<TActivity>(Intent? intent = null) where TActivity : Activity
        {
            var launch = intent ?? new Intent();
            launch.SetClass(Application, typeof(TActivity));
            Activities.Start(null, launch, -1);
            Idle();
            return Activities.All.OfType<TActivity>().LastOrDefault() ?? throw new InvalidOperationException($"{typeof(TActivity).Name} did not start");
        }

        /// <summary>Moves an activity to a state: Created (stopped), Started (paused), Resumed, or Destroyed (finished).</summary>
        public static void MoveTo(Activity activity, AndroidX.Lifecycle.Lifecycle.State state)
        {
            RunOnMain(() => Activities.MoveTo(activity, state));
        }

        /// <summary>A configuration change: the activity is saved, destroyed and made again; returns the new one.</summary>
        public static TActivity Recreate<TActivity>(TActivity activity) where TActivity : Activity
        {
            Activity created = null!;
            RunOnMain(() => created = Activities.Recreate(activity));
            return (TActivity)created;
        }

        /// <summary>Delivers a result for a request the app started (for instance an intent no activity here handles).</summary>
        public static void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent? data)
            => RunOnMain(() => Activities.DeliverResult(activity, requestCode, resultCode, data));

        /// <summary>A tap: the view must be shown and enabled, as for a finger.</summary>
        public static bool Tap(View view)
        {
            if (!view.IsShown || !view.Enabled)
            {
                throw new InvalidOperationException($"{view.GetType().Name} 0x{view.Id:x} cannot be tapped: {(view.IsShown ? "disabled" : "not shown")}");
            }

            var handled = false;
            RunOnMain(() => handled = view.PerformClick());
            return handled;
        }

        public static bool LongPress(View view)
        {
            if (!view.IsShown || !view.Enabled)
            {
                throw new InvalidOperationException($"{view.GetType().Name} 0x{view.Id:x} cannot be pressed: {(view.IsShown ? "disabled" : "not shown")}");
            }

            var handled = false;
            RunOnMain(() => handled = view.PerformLongClick());
            return handled;
        }

        public static void PressBack()
        {
            var dialog = DialogList.LastOrDefault();
            if (dialog != null)
            {
                RunOnMain(() =>
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Cancel();
                    }
                });
                return;
            }

            var activity = CurrentActivity ?? throw new InvalidOperationException("No activity is showing");
            RunOnMain(activity.OnBackPressed);
        }

        public static bool PressHome(Activity activity)
        {
            var handled = false;
            RunOnMain(() => handled = activity.PerformHomeClick());
            return handled;
        }

        /// <summary>The activity's options menu as last built (null before it is, or when it shows none).</summary>
        public static IMenu? OptionsMenu(Activity activity) => activity.OptionsMenu;

        public static bool ClickMenuItem(Activity activity, int itemId)
        {
            var handled = false;
            RunOnMain(() => handled = activity.PerformOptionsItemClick(itemId));
            return handled;
        }

        public static bool ClickPopupItem(PopupMenu popup, int itemId)
        {
            var handled = false;
            RunOnMain(() => handled = popup.PerformItemClick(itemId));
            return handled;
        }

        public static void PressDialogButton(AndroidX.AppCompat.App.AlertDialog dialog, DialogButtonType which)
        {
            Tap(dialog.GetButton((int)which) ?? throw new InvalidOperationException($"The dialog has no {which} button"));
        }

        /// <summary>Runs an action as the main thread would, then the main looper's due work.</summary>
        public static void RunOnMain(Action action)
        {
            Looper.MainLooper.RunOnLooper(action);
            Idle();
        }

        /// <summary>Runs every main-looper message that is due now.</summary>
        public static void Idle() => Looper.MainLooper.RunDue();

        /// <summary>Runs the main looper until the condition holds; false if the timeout passed first.</summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout) => Looper.MainLooper.Pump(condition, timeout, true);

        /// <summary>Moves the uptime clock forward and runs what came due, without waiting.</summary>
        public static void AdvanceClock(TimeSpan by)
        {
            SystemClock.Advance(by);
            Idle();
        }

        public static void Reset()
        {
            lock (ToastList)
            {
                ToastList.Clear();
            }

            DialogList.Clear();
            PopupList.Clear();
            Activities.Clear();
        }

        internal static void OnMainLooperPrepared(Looper looper)
        {
            RxApp.MainThreadScheduler = HandlerScheduler.MainThreadScheduler;
            Locator.CurrentMutable.Register(() => new AndroidCommandBinders(), typeof(ICreatesCommandBinding));
        }

        /// <summary>What Context.CheckSelfPermission answers; MAUI's Platform.Init(Application) points it at PhoneState.</summary>
        public static Func<string, bool> IsPermissionGranted { get; set; } = _ => true;

        /// <summary>An SMS arrives; one holding an app-specific token (SmsManager) fires that token's intent. False if none did.</summary>
        public static bool ReceiveSms(string text)
        {
            var fired = false;
            RunOnMain(() => fired = Android.Telephony.SmsManager.Default!.Receive(text));
            return fired;
        }

        internal static Java.Lang.Object? GetSystemService(string name)
            => name == Context.InputMethodService ? Android.Views.InputMethods.InputMethodManager.Instance : null;

        internal static void AddLog(LogPriority priority, string tag, string message)
        {
            lock (LogList)
            {
                LogList.Add((priority, tag, message));
            }
        }

        internal static void Shown(object shown)
        {
            switch (shown)
            {
                case Toast toast:
                    lock (ToastList)
                    {
                        ToastList.Add(toast);
                    }

                    break;
                case Dialog dialog:
                    DialogList.Add(dialog);
                    break;
                case PopupMenu popup:
                    PopupList.Add(popup);
                    break;
            }
        }

        internal static void Gone(object gone)
        {
            switch (gone)
            {
                case Dialog dialog:
                    DialogList.Remove(dialog);
                    break;
                case PopupMenu popup:
                    PopupList.Remove(popup);
                    break;
            }
        }
    }

    /// <summary>Android's activity manager for one task: starts, stacks, finishes and re-creates activities.</summary>
    internal sealed class ActivityStack
    {
        private readonly List<Record> _records = new();
        private readonly List<Intent> _started = new();

        public IReadOnlyList<Intent> Started => new ReadOnlyCollection<Intent>(_started.ToList());

        public IReadOnlyList<Activity> All => _records.Select(r => r.Activity).ToList();

        public Activity? Top => _records.LastOrDefault(r => !r.Activity.IsFinishing)?.Activity;

        public void Clear()
        {
            _records.Clear();
            _started.Clear();
        }

        public void Start(Activity? caller, Intent intent, int requestCode)
        {
            _started.Add(intent);
            // An intent with no activity type is only recorded and nothing is launched, whereas
            // Android's startActivity throws ActivityNotFoundException when no activity resolves
            // the intent.
            if (intent.ActivityType == null)
            {
                return;
            }

            new Handler(Looper.MainLooper).Post(() => Launch(caller, intent, requestCode));
        }

        public void Finish(Activity activity) => new Handler(Looper.MainLooper).Post(() => FinishNow(activity));

        public void RecreateLater(Activity activity) => new Handler(Looper.MainLooper).Post(() => Recreate(activity));

        private void Launch(Activity? caller, Intent intent, int requestCode)
        {
            var previous = _records.LastOrDefault()?.Activity;
            if (previous is { State: ActivityState.Resumed })
            {
                previous.PerformPause();
            }

            var activity = (Activity)(Activator.CreateInstance(intent.ActivityType!, nonPublic: true)
                                      ?? throw new InvalidOperationException($"Cannot make {intent.ActivityType}"));
            activity.Intent = intent;
            _records.Add(new Record(activity, caller, requestCode));
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformPostCreate(null);
            activity.PerformResume();
            if (previous != null && previous.State == ActivityState.Paused)
            {
                previous.PerformSaveInstanceState(new Bundle());
                previous.PerformStop();
            }
        }

        private void FinishNow(Activity activity)
        {
            var record = _records.FirstOrDefault(r => r.Activity == activity);
            if (record == null || activity.State == ActivityState.Destroyed)
            {
                return;
            }

            var isTop = _records[^1] == record;
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }

            _records.Remove(record);
            if (record.Caller != null && record.RequestCode >= 0)
            {
                var callerRecord = _records.FirstOrDefault(r => r.Activity == record.Caller);
                callerRecord?.PendingResults.Add((record.RequestCode, activity.ResultCode, activity.ResultData));
            }

            if (isTop && _records.Count > 0)
            {
                Resume(_records[^1]);
            }

            if (activity.State == ActivityState.Paused)
            {
                activity.PerformStop();
            }

            activity.PerformDestroy();
        }

        private void Resume(Record record)
        {
            var activity = record.Activity;
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
            }

            foreach (var (requestCode, resultCode, data) in record.PendingResults.ToList())
            {
                activity.PerformActivityResult(requestCode, resultCode, data);
            }

            record.PendingResults.Clear();
            if (activity.State != ActivityState.Resumed)
            {
                activity.PerformResume();
            }
        }

        public void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent? data)
        {
            var record = _records.FirstOrDefault(r => r.Activity == activity) ?? throw new InvalidOperationException("The activity is not running");
            record.PendingResults.Add((requestCode, resultCode, data));
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
                Resume(record);
            }
        }

        public void MoveTo(Activity activity, AndroidX.Lifecycle.Lifecycle.State target)
        {
            if (target == AndroidX.Lifecycle.Lifecycle.State.Destroyed)
            {
                activity.Finish();
                return;
            }

            var record = _records.FirstOrDefault(r => r.Activity == activity) ?? throw new InvalidOperationException("The activity is not running");
            if (target == AndroidX.Lifecycle.Lifecycle.State.Resumed)
            {
                if (activity.State != ActivityState.Resumed)
                {
                    if (activity.State is ActivityState.Created)
                    {
                        activity.PerformStart();
                    }

                    Resume(record);
                }

                return;
            }

            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }

            if (target == AndroidX.Lifecycle.Lifecycle.State.Created && activity.State is ActivityState.Paused or ActivityState.Started)
            {
                activity.PerformSaveInstanceState(new Bundle());
                activity.PerformStop();
            }
            else if (target == AndroidX.Lifecycle.Lifecycle.State.Started && activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
            }
        }

        public Activity Recreate(Activity activity)
        {
            var index = _records.FindIndex(r => r.Activity == activity);
            if (index < 0)
            {
                throw new InvalidOperationException("The activity is not running");
            }

            var record = _records[index];
            var wasResumed = activity.State == ActivityState.Resumed;
            var wasStarted = wasResumed || activity.State is ActivityState.Started or ActivityState.Paused;
            activity.IsChangingConfigurations = true;
            if (wasResumed)
            {
                activity.PerformPause();
            }

            var state = new Bundle();
            activity.PerformSaveInstanceState(state);
            if (activity.State is ActivityState.Paused or ActivityState.Started)
            {
                activity.PerformStop();
            }

            var retained = activity.RetainNonConfiguration();
            activity.PerformDestroy();

            var created = (Activity)Activator.CreateInstance(activity.GetType(), nonPublic: true)!;
            created.Intent = activity.Intent;
            created.RestoreNonConfiguration(retained);
            _records[index] = new Record(created, record.Caller, record.RequestCode);
            created.PerformCreate(state);
            if (wasStarted)
            {
                created.PerformStart();
                created.PerformRestoreInstanceState(state);
                created.PerformPostCreate(state);
            }

            if (wasResumed)
            {
                created.PerformResume();
            }

            return created;
        }

        private sealed class Record
        {
            public Record(Activity activity, Activity? caller, int requestCode)
            {
                Activity = activity;
                Caller = caller;
                RequestCode = requestCode;
            }

            public Activity Activity { get; }
            public Activity? Caller { get; }
            public int RequestCode { get; }
            public List<(int RequestCode, Result ResultCode, Intent? Data)> PendingResults { get; } = new();
        }
    }
}
