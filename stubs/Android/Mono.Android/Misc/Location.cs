// Stand-in for Android.Locations.Location and Google Play services location (Android.Gms.Location,
// Android.Gms.Common.Apis, Android.Gms.Tasks with the Android.Gms.Extensions awaiter). The fused provider reports
// what the host sets through AndroidStandIn.DeviceLocation: a fix goes to every registered callback on its looper,
// and when location is off the settings check fails with a ResolvableApiException, as on a phone.
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        private float _accuracy;

        public Location(string? provider) => Provider = provider;

        public string? Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }

        /// <summary>Milliseconds since the Unix epoch.</summary>
        public long Time { get; set; }

        public bool HasAccuracy { get; private set; }

        public float Accuracy
        {
            get => _accuracy;
            set
            {
                _accuracy = value;
                HasAccuracy = true;
            }
        }
    }
}

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }
        public abstract bool IsSuccessful { get; }
        public abstract Java.Lang.Object? Result { get; }
        public abstract Java.Lang.Exception? Exception { get; }
    }

    internal sealed class CompletedTask : Task
    {
        public CompletedTask(Java.Lang.Object? result) => Result = result;

        public override bool IsComplete => true;
        public override bool IsSuccessful => true;
        public override Java.Lang.Object? Result { get; }
        public override Java.Lang.Exception? Exception => null;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter GetAwaiter(this Android.Gms.Tasks.Task task) => ((System.Threading.Tasks.Task)task.AsAsync()).GetAwaiter();

        /// <summary>
        /// Play services' AsAsync waits for the task to complete. This reads IsSuccessful at once,
        /// so a task that is not complete yet counts as failed.
        /// </summary>
        public static System.Threading.Tasks.Task<Java.Lang.Object?> AsAsync(this Android.Gms.Tasks.Task task)
            => task.IsSuccessful
                ? System.Threading.Tasks.Task.FromResult(task.Result)
                : System.Threading.Tasks.Task.FromException<Java.Lang.Object?>(task.Exception ?? new Java.Lang.Exception("Task failed"));
    }
}

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;
    }

    public class ApiException : Java.Lang.Exception
    {
        public ApiException(int statusCode, string? message) : base(statusCode + ": " + message) => StatusCode = statusCode;

        public int StatusCode { get; }
    }

    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException(int statusCode, string? message, Intent resolution) : base(statusCode, message) => Resolution = resolution;

        /// <summary>Not Play services API: what resolving starts.</summary>
        public Intent Resolution { get; }

        /// <summary>
        /// Play services starts the resolution's PendingIntent through startIntentSenderForResult.
        /// Here the plain Intent goes to StartActivityForResult.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode) => activity.StartActivityForResult(Resolution, requestCode);
    }
}

namespace Android.Gms.Location
{
    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;
        public long IntervalMillis { get; private set; } = 3600000;
        public long MinUpdateIntervalMillis { get; private set; }
        public float MinUpdateDistanceMeters { get; private set; }

        public static LocationRequest Create() => new();

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly LocationRequest _request = new();

            public Builder(int priority, long intervalMillis)
            {
                _request.Priority = priority;
                _request.IntervalMillis = intervalMillis;
                _request.MinUpdateIntervalMillis = intervalMillis;
            }

            public Builder SetMinUpdateIntervalMillis(long minUpdateIntervalMillis)
            {
                _request.MinUpdateIntervalMillis = minUpdateIntervalMillis;
                return this;
            }

            public Builder SetMinUpdateDistanceMeters(float minUpdateDistanceMeters)
            {
                _request.MinUpdateDistanceMeters = minUpdateDistanceMeters;
                return this;
            }

            /// <summary>
            /// This returns the builder's own request rather than a new one, so setter calls after
            /// Build still change the built request, unlike Play services.
            /// </summary>
            public LocationRequest Build() => _request;
        }
    }

    public sealed class LocationSettingsRequest : Java.Lang.Object
    {
        private LocationSettingsRequest(IReadOnlyList<LocationRequest> requests, bool alwaysShow)
        {
            Requests = requests;
            AlwaysShow = alwaysShow;
        }

        public IReadOnlyList<LocationRequest> Requests { get; }
        public bool AlwaysShow { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly List<LocationRequest> _requests = new();
            private bool _alwaysShow;

            public Builder AddLocationRequest(LocationRequest request)
            {
                _requests.Add(request);
                return this;
            }

            public Builder SetAlwaysShow(bool show)
            {
                _alwaysShow = show;
                return this;
            }

            public LocationSettingsRequest Build() => new(_requests.ToList(), _alwaysShow);
        }
    }

    public sealed class LocationSettingsResponse : Java.Lang.Object
    {
    }

    public sealed class LocationResult : Java.Lang.Object
    {
        internal LocationResult(IList<Android.Locations.Location> locations) => Locations = locations;

        public IList<Android.Locations.Location> Locations { get; }

        public Android.Locations.Location? LastLocation => Locations.LastOrDefault();
    }

    public sealed class LocationAvailability : Java.Lang.Object
    {
        internal LocationAvailability(bool available) => IsLocationAvailable = available;

        public bool IsLocationAvailable { get; }
    }

    [Register("com/google/android/gms/location/LocationCallback", DoNotGenerateAcw = true)]
    public abstract class LocationCallbackBase : Java.Lang.Object
    {
        protected LocationCallbackBase()
        {
        }

        protected LocationCallbackBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnLocationResult(LocationResult result)
        {
        }

        public virtual void OnLocationAvailability(LocationAvailability locationAvailability)
        {
        }
    }

    public interface IFusedLocationProviderClient : IJavaObject
    {
        System.Threading.Tasks.Task<Android.Locations.Location?> GetLastLocationAsync();
        System.Threading.Tasks.Task<LocationAvailability> GetLocationAvailabilityAsync();
        Android.Gms.Tasks.Task RequestLocationUpdates(LocationRequest request, LocationCallbackBase callback, Looper? looper);
        Android.Gms.Tasks.Task RemoveLocationUpdates(LocationCallbackBase callback);
    }

    public sealed class SettingsClient : Java.Lang.Object
    {
        internal SettingsClient()
        {
        }

        /// <summary>
        /// The request is never looked at: the check passes exactly when DeviceLocation.Enabled is
        /// true. Play services weighs each request's priority against the device's location
        /// settings.
        /// </summary>
        public System.Threading.Tasks.Task<LocationSettingsResponse> CheckLocationSettingsAsync(LocationSettingsRequest request)
            => AndroidStandIn.DeviceLocation.Enabled
                ? System.Threading.Tasks.Task.FromResult(new LocationSettingsResponse())
                : System.Threading.Tasks.Task.FromException<LocationSettingsResponse>(new Android.Gms.Common.Apis.ResolvableApiException(
                    Android.Gms.Common.Apis.CommonStatusCodes.ResolutionRequired, "RESOLUTION_REQUIRED",
                    new Intent("com.google.android.gms.location.settings.CHECK_SETTINGS")));
    }

    public static class LocationServices
    {
        public static IFusedLocationProviderClient GetFusedLocationProviderClient(Context context) => AndroidStandIn.DeviceLocation.Client;

        public static SettingsClient GetSettingsClient(Context context) => new();
    }
}

namespace AndroidStandIn
{
    using Android.Gms.Location;

    /// <summary>Not Android: the phone's position as the host sets it, reported by the fused location provider.</summary>
    public static class DeviceLocation
    {
        internal static readonly FusedClient Client = new();

        /// <summary>Whether location services are on; turning them on or off tells every callback.</summary>
        public static bool Enabled
        {
            get => Client.Enabled;
            set => Client.SetEnabled(value);
        }

        /// <summary>A new fix, delivered to every registered callback on its looper.</summary>
        public static void Set(double latitude, double longitude, float? accuracy = null)
        {
            var location = new Android.Locations.Location("fused")
            {
                Latitude = latitude,
                Longitude = longitude,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            if (accuracy.HasValue)
            {
                location.Accuracy = accuracy.Value;
            }

            Client.Report(location);
        }

        internal sealed class FusedClient : Java.Lang.Object, IFusedLocationProviderClient
        {
            private readonly List<(LocationCallbackBase Callback, Looper Looper)> _callbacks = new();
            private Android.Locations.Location? _last;

            public bool Enabled { get; private set; } = true;

            public System.Threading.Tasks.Task<Android.Locations.Location?> GetLastLocationAsync() => System.Threading.Tasks.Task.FromResult(Enabled ? _last : null);

            public System.Threading.Tasks.Task<LocationAvailability> GetLocationAvailabilityAsync()
                => System.Threading.Tasks.Task.FromResult(new LocationAvailability(Enabled && _last != null));

            /// <summary>
            /// The request's priority, interval and minimum distance are ignored, so every fix from
            /// DeviceLocation.Set goes to every callback with no throttling. Registering a callback
            /// again replaces its earlier entry, as in Play services.
            /// </summary>
            public Android.Gms.Tasks.Task RequestLocationUpdates(LocationRequest request, LocationCallbackBase callback, Looper? looper)
            {
                lock (_callbacks)
                {
                    _callbacks.RemoveAll(c => c.Callback == callback);
                    // A null looper means the main looper here; Play services uses the calling
                    // thread's looper instead.
                    _callbacks.Add((callback, looper ?? Looper.MainLooper));
                }

                return new Android.Gms.Tasks.CompletedTask(null);
            }

            public Android.Gms.Tasks.Task RemoveLocationUpdates(LocationCallbackBase callback)
            {
                lock (_callbacks)
                {
                    _callbacks.RemoveAll(c => c.Callback == callback);
                }

                return new Android.Gms.Tasks.CompletedTask(null);
            }

            public void SetEnabled(bool enabled)
            {
                Enabled = enabled;
                Each(c => c.OnLocationAvailability(new LocationAvailability(enabled && _last != null)));
            }

            public void Report(Android.Locations.Location location)
            {
                _last = location;
                if (Enabled)
                {
                    Each(c => c.OnLocationResult(new LocationResult([location])));
                }
            }

            private void Each(Action<LocationCallbackBase> action)
            {
                List<(LocationCallbackBase Callback, Looper Looper)> callbacks;
                lock (_callbacks)
                {
                    callbacks = _callbacks.ToList();
                }

                foreach (var (callback, looper) in callbacks)
                {
                    new Handler(looper).Post(() => action(callback));
                }
            }
        }
    }
}
