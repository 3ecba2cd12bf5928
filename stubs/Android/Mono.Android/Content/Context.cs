// Stand-in for Android.Content: Context and its wrappers, Intent, IntentSender, ComponentName, shared
// preferences (kept in an XML file per name under the host's data folder, like Android's shared_prefs/), and
// Android.Net.Uri. Plus Android.Resource, the framework ids the project names.
using System.Xml.Linq;
using Android.Content.Res;
using Android.OS;
using AndroidStandIn;

namespace Android
{
    public sealed partial class Resource
    {
        public static class Attribute
        {
            public const int ActionBarSize = 0x010102eb;
        }

        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }

        public static class Color
        {
            public const int White = 0x0106000b;
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ClipboardService = "clipboard";
        public const string LocationService = "location";
        public const string ActivityService = "activity";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Resources Resources { get; }

        public abstract string PackageName { get; }

        public abstract Resources.Theme Theme { get; }

        public abstract Context ApplicationContext { get; }

        public abstract Looper MainLooper { get; }

        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);

        public abstract void StartActivity(Intent intent);

        public abstract Java.Lang.Object? GetSystemService(string name);

        public Android.Content.PM.ApplicationInfo? ApplicationInfo => Android.Content.PM.ApplicationInfo.Instance;

        public ContentResolver? ContentResolver => ContentResolver.Instance;

        public Android.Content.PM.PackageManager? PackageManager => Android.Content.PM.PackageManager.Instance;

        /// <summary>Answered by AndroidHost.IsPermissionGranted.</summary>
        public Android.Content.PM.Permission CheckSelfPermission(string permission)
            => AndroidHost.IsPermissionGranted(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context? baseContext) => BaseContext = baseContext;

        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Context? BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context baseContext)
        {
            if (BaseContext != null)
            {
                throw new Java.Lang.IllegalStateException("Base context already set");
            }

            BaseContext = baseContext;
        }

        /// <summary>
        /// Every member that forwards to the base throws IllegalStateException here while no base
        /// context is attached, where Android's ContextWrapper fails with a NullPointerException
        /// instead.
        /// </summary>
        private Context Base => BaseContext ?? throw new Java.Lang.IllegalStateException("No base context yet");

        public override Resources Resources => Base.Resources;
        public override string PackageName => Base.PackageName;
        public override Resources.Theme Theme => Base.Theme;
        public override Context ApplicationContext => Base.ApplicationContext;
        public override Looper MainLooper => Base.MainLooper;
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Base.GetSharedPreferences(name, mode);
        public override void StartActivity(Intent intent) => Base.StartActivity(intent);
        public override Java.Lang.Object? GetSystemService(string name) => Base.GetSystemService(name);
    }

    /// <summary>The process's one real context: resources, preferences, system services.</summary>
    internal sealed class ContextImpl : Context
    {
        private static readonly Dictionary<string, SharedPreferences> Preferences = new();
        private readonly Resources.Theme _theme;

        public ContextImpl(Context application)
        {
            ApplicationContext = application;
            _theme = Resources.NewTheme();
        }

        public override Resources Resources => Resources.System;
        public override string PackageName => AndroidHost.PackageName;
        public override Resources.Theme Theme => _theme;
        public override Context ApplicationContext { get; }
        public override Looper MainLooper => Looper.MainLooper;

        /// <summary>
        /// The mode is ignored here, so world-readable and world-writeable modes are accepted,
        /// where Android from API 24 throws SecurityException for them. The path depends only on
        /// the name, and each path keeps one cached instance for the life of the process, so every
        /// caller shares the same in-memory values.
        /// </summary>
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Preferences)
            {
                var file = Path.Combine(AndroidHost.DataDirectory, "shared_prefs", name + ".xml");
                if (!Preferences.TryGetValue(file, out var preferences))
                {
                    preferences = new SharedPreferences(file);
                    Preferences[file] = preferences;
                }

                return preferences;
            }
        }

        public override void StartActivity(Intent intent)
        {
            // Only an explicit intent (one built with SetClass) needs NewTask here, so an implicit
            // intent such as ActionView passes without it; Android's application context checks
            // the flag whatever the intent names.
            if ((intent.Flags & ActivityFlags.NewTask) == 0 && intent.ActivityType != null)
            {
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            }

            AndroidHost.Activities.Start(null, intent, -1);
        }

        public override Java.Lang.Object? GetSystemService(string name) => AndroidHost.GetSystemService(name);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string package, string className)
        {
            PackageName = package;
            ClassName = className;
        }

        /// <summary>
        /// ClassName here is the .NET full type name, where Xamarin.Android gives the name of the
        /// generated Java class for the type.
        /// </summary>
        public ComponentName(Context context, Type type) : this(context.PackageName, type.FullName!)
        {
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        LaunchAdjacent = 0x1000,
        ClearTask = 0x8000,
        NoAnimation = 0x10000,
        ReorderToFront = 0x20000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent()
        {
        }

        public Intent(string? action) => Action = action;

        public Intent(string? action, Android.Net.Uri? uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, System.Type type)
        {
            SetClass(packageContext, type);
        }

        /// <summary>
        /// The copy leaves Type unset, unlike Android's copy constructor, which carries the type
        /// over as well.
        /// </summary>
        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Flags = other.Flags;
            Component = other.Component;
            ActivityType = other.ActivityType;
            if (other.Extras != null)
            {
                Extras = new Bundle(other.Extras);
            }
        }

        public string? Action { get; set; }
        public Android.Net.Uri? Data { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName? Component { get; set; }
        public Bundle? Extras { get; private set; }
        public string? Type { get; set; }

        /// <summary>Not Android: the activity class an explicit intent names.</summary>
        internal System.Type? ActivityType { get; private set; }

        public Intent SetClass(Context packageContext, System.Type type)
        {
            Component = new ComponentName(packageContext, type);
            ActivityType = type;
            return this;
        }

        public Intent SetAction(string? action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Setting data here leaves Type as it is, and SetType leaves Data as it is; Android's
        /// setData clears any type set before, and its setType clears any data.
        /// </summary>
        public Intent SetData(Android.Net.Uri? data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string? type)
        {
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        private Bundle ExtrasForWrite => Extras ??= new Bundle();

        public Intent PutExtra(string name, string? value) { ExtrasForWrite.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { ExtrasForWrite.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { ExtrasForWrite.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { ExtrasForWrite.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { ExtrasForWrite.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, Bundle? value) { ExtrasForWrite.PutBundle(name, value); return this; }

        public Intent PutExtras(Bundle extras)
        {
            ExtrasForWrite.PutAll(extras);
            return this;
        }

        /// <summary>No other apps are installed here: only an explicit intent (an activity of this app) resolves.</summary>
        public ComponentName? ResolveActivity(Android.Content.PM.PackageManager packageManager) => ActivityType != null ? Component : null;

        public bool HasExtra(string name) => Extras?.ContainsKey(name) ?? false;
        public string? GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras?.GetLong(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.GetBoolean(name, defaultValue) ?? defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => Extras?.GetDouble(name, defaultValue) ?? defaultValue;
        public Bundle? GetBundleExtra(string name) => Extras?.GetBundle(name);

        public override string ToString()
            => $"Intent {{ act={Action} dat={Data} cmp={Component?.ClassName} flg=0x{(int)Flags:x} }}";
    }

    public class IntentSender : Java.Lang.Object
    {
        public IntentSender(Intent intent) => Intent = intent;

        /// <summary>Not Android: what sending this starts.</summary>
        public Intent Intent { get; }
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        IDictionary<string, object?> All { get; }
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string? GetString(string key, string? defValue);
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        void Apply();
        ISharedPreferencesEditor Clear();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string? value);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>
    /// One preferences file, kept in memory and written as Android writes shared_prefs XML on every commit.
    /// A value read with the wrong type throws, as Android's ClassCastException does.
    /// </summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _file;
        private readonly Dictionary<string, object?> _values = new();

        public SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file))
            {
                return;
            }

            foreach (var element in XDocument.Load(file).Root!.Elements())
            {
                var key = (string)element.Attribute("name")!;
                var value = (string?)element.Attribute("value");
                _values[key] = element.Name.LocalName switch
                {
                    "int" => int.Parse(value!, System.Globalization.CultureInfo.InvariantCulture),
                    "long" => long.Parse(value!, System.Globalization.CultureInfo.InvariantCulture),
                    "float" => float.Parse(value!, System.Globalization.CultureInfo.InvariantCulture),
                    "boolean" => bool.Parse(value!),
                    _ => element.Value,
                };
            }
        }

        public IDictionary<string, object?> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object?>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string? GetString(string key, string? defValue) => Get(key, defValue);

        private T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(key, out var value))
                {
                    return defValue;
                }

                return value is T typed || value == null ? (T)value! : throw new InvalidCastException($"{key} holds a {value.GetType().Name}, not a {typeof(T).Name}");
            }
        }

        private void Write(bool clear, Dictionary<string, object?> changes)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }

                foreach (var (key, value) in changes)
                {
                    if (value == Editor.Removed)
                    {
                        _values.Remove(key);
                    }
                    else
                    {
                        _values[key] = value;
                    }
                }

                var root = new XElement("map", _values.OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Value switch
                {
                    int i => new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", i)),
                    long l => new XElement("long", new XAttribute("name", v.Key), new XAttribute("value", l)),
                    float f => new XElement("float", new XAttribute("name", v.Key), new XAttribute("value", f.ToString(System.Globalization.CultureInfo.InvariantCulture))),
                    bool b => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", b ? "true" : "false")),
                    var s => new XElement("string", new XAttribute("name", v.Key), (string?)s),
                }));
                Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(_file);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            public static readonly object Removed = new();
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object?> _changes = new();
            private bool _clear;

            public Editor(SharedPreferences owner) => _owner = owner;

            /// <summary>
            /// Apply writes the file synchronously before it returns, where Android updates memory
            /// at once and writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            /// <summary>
            /// Returns true or lets an exception from the file write escape, where Android's commit
            /// returns false when the write fails.
            /// </summary>
            public bool Commit()
            {
                _owner.Write(_clear, _changes);
                _changes.Clear();
                _clear = false;
                return true;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string? value) => Put(key, value ?? Removed);
            public ISharedPreferencesEditor Remove(string key) => Put(key, Removed);

            private Editor Put(string key, object? value)
            {
                _changes[key] = value;
                return this;
            }
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string text) => new(text);

        /// <summary>
        /// .NET's EscapeDataString also escapes ! ' ( ) *, which Android's Uri.encode leaves
        /// intact, so the encoded text can differ.
        /// </summary>
        public static string Encode(string value) => System.Uri.EscapeDataString(value);

        public string? Scheme
        {
            get
            {
                var colon = _text.IndexOf(':');
                return colon > 0 ? _text.Substring(0, colon) : null;
            }
        }

        public override bool Equals(Java.Lang.Object? obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();

        public override string ToString() => _text;
    }
}
