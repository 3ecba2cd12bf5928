// Stand-in for the phone behind MAUI Essentials (Android build). Not a MAUI type.
//
// Microsoft.Maui.Essentials.PhoneState is the one place tests and the phone runner use:
// - what the phone answers: device and app facts, position, permission grants, dialer support,
//   geocoder answers, display size, the data folder and the preferences file;
// - what the app hands to other apps (dialer, maps, share sheet, mail, browser, clipboard,
//   settings screen, permission dialog) is recorded as PhoneAction entries (Actions plus the
//   ActionRecorded event).
// Reset() puts everything back to the defaults below.

using System.Collections.Concurrent;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Essentials;

/// <summary>Something the app handed to another app or to the system UI.</summary>
public sealed record PhoneAction(string Kind, string Value, string? Extra = null)
{
    /// <summary>Dialer opened; Value is the number.</summary>
    public const string Dial = "dial";
    /// <summary>Maps app opened; Value is the Android intent URI (geo: or google.navigation:), Extra the label.</summary>
    public const string Map = "map";
    /// <summary>Share sheet; Value is the text, Extra the sheet title.</summary>
    public const string Share = "share";
    /// <summary>Text copied; Value is the text.</summary>
    public const string Clipboard = "clipboard";
    /// <summary>Mail composer; Value is a mailto: URI.</summary>
    public const string Email = "email";
    /// <summary>Browser opened; Value is the URL.</summary>
    public const string Browser = "browser";
    /// <summary>App settings screen opened; Value is the package name.</summary>
    public const string Settings = "settings";
    /// <summary>Permission dialog shown; Value is the Android permissions, comma separated, Extra the granted ones.</summary>
    public const string PermissionRequest = "permission-request";
}

public static class PhoneState
{
    public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
    public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";

    private static readonly object Gate = new();
    private static readonly List<PhoneAction> RecordedActions = new();
    private static readonly ConcurrentDictionary<string, bool> Grants = new();
    private static Location? _location;
    private static string? _preferencesPath;

    static PhoneState() => Reset();

    // ---- device (DeviceInfo, DeviceDisplay) ----
    public static DevicePlatform Platform { get; set; }
    public static string Model { get; set; } = "";
    public static string Manufacturer { get; set; } = "";
    public static string DeviceName { get; set; } = "";
    /// <summary>OS version as DeviceInfo.VersionString gives it, e.g. "14".</summary>
    public static string OsVersion { get; set; } = "";
    public static DeviceIdiom Idiom { get; set; }
    public static DeviceType DeviceType { get; set; }
    /// <summary>Main display in pixels.</summary>
    public static DisplayInfo Display { get; set; }

    // ---- app (AppInfo) ----
    public static string AppVersion { get; set; } = "";
    public static string AppPackageName { get; set; } = "";

    // ---- position (Geolocation) ----
    /// <summary>
    /// Where the phone is now; null means no fix. Setting a non-null value also makes it the last
    /// known location. Raises LocationChanged.
    /// </summary>
    public static Location? Location
    {
        get => _location;
        set
        {
            _location = value;
            if (value != null)
                LastKnownLocation = value;
            LocationChanged?.Invoke(value);
        }
    }

    /// <summary>What GetLastKnownLocationAsync answers.</summary>
    public static Location? LastKnownLocation { get; set; }

    public static event Action<Location?>? LocationChanged;

    /// <summary>Sets Location to a new fix at (latitude, longitude) taken now.</summary>
    public static void SetLocation(double latitude, double longitude, double? accuracy = null) =>
        Location = new Location(latitude, longitude, DateTimeOffset.UtcNow) { Accuracy = accuracy };

    // ---- permissions (Permissions) ----
    /// <summary>Grant state of any Android permission never set with SetPermission.</summary>
    public static bool PermissionsGrantedByDefault { get; set; }

    /// <summary>The user's answer when the permission dialog asks for one Android permission.</summary>
    public static Func<string, bool> AnswerPermissionRequest { get; set; } = _ => true;

    public static bool IsPermissionGranted(string androidPermission) =>
        Grants.TryGetValue(androidPermission, out var granted) ? granted : PermissionsGrantedByDefault;

    public static void SetPermission(string androidPermission, bool granted) => Grants[androidPermission] = granted;

    /// <summary>Granted: coarse and fine; Restricted: coarse only; anything else: neither.</summary>
    public static void SetLocationPermission(PermissionStatus status)
    {
        SetPermission(AccessCoarseLocation, status is PermissionStatus.Granted or PermissionStatus.Restricted);
        SetPermission(AccessFineLocation, status == PermissionStatus.Granted);
    }

    // ---- other answers ----
    public static bool PhoneDialerSupported { get; set; }

    /// <summary>Geocoder answers by address text (case-insensitive, trimmed); unknown addresses give no result.</summary>
    public static IDictionary<string, Location> GeocodedAddresses { get; } =
        new ConcurrentDictionary<string, Location>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Last text put on the clipboard.</summary>
    public static string? ClipboardText { get; set; }

    // ---- storage (FileSystem, Preferences) ----
    /// <summary>The app's private folder; FileSystem gives its "files" and "cache" subfolders.</summary>
    public static string DataDirectory { get; set; } = "";

    /// <summary>JSON file holding Preferences; defaults to preferences.json in DataDirectory.</summary>
    public static string PreferencesPath
    {
        get => _preferencesPath ?? Path.Combine(DataDirectory, "preferences.json");
        set => _preferencesPath = value;
    }

    // ---- what the app handed out ----
    public static IReadOnlyList<PhoneAction> Actions
    {
        get { lock (Gate) return RecordedActions.ToArray(); }
    }

    public static event Action<PhoneAction>? ActionRecorded;

    public static void ClearActions()
    {
        lock (Gate) RecordedActions.Clear();
    }

    internal static void Record(string kind, string value, string? extra = null)
    {
        var action = new PhoneAction(kind, value, extra);
        lock (Gate) RecordedActions.Add(action);
        ActionRecorded?.Invoke(action);
    }

    /// <summary>Back to the defaults: an Android phone, app 1.0.0, no position, all permissions granted.</summary>
    public static void Reset()
    {
        Platform = DevicePlatform.Android;
        Model = "SP-1";
        Manufacturer = "StandIn";
        DeviceName = "Stand-in phone";
        OsVersion = "14";
        Idiom = DeviceIdiom.Phone;
        DeviceType = DeviceType.Physical;
        Display = new DisplayInfo(1080, 2400, 2.625);
        AppVersion = "1.0.0";
        AppPackageName = "app.standin";
        _location = null;
        LastKnownLocation = null;
        PermissionsGrantedByDefault = true;
        AnswerPermissionRequest = _ => true;
        Grants.Clear();
        PhoneDialerSupported = true;
        GeocodedAddresses.Clear();
        ClipboardText = null;
        DataDirectory = Path.Combine(Path.GetTempPath(), "maui-essentials-phone");
        _preferencesPath = null;
        ClearActions();
    }
}
