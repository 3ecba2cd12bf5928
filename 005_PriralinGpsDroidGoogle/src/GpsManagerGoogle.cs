/*
 * Wraps the fused location provider client behind IGpsManager. One-off queries for the last
 * location and for availability turn any exception into null or false. Continuous updates come
 * from one shared callback object, whose subjects republish each result and availability change as
 * observables. StartListener builds a LocationRequest from a GpsRequest and registers that
 * callback, and StopListener unregisters it. The IsListening flag makes a repeated start or stop
 * return early.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Location;
using Android.Gms.Extensions;
using Microsoft.Maui.Devices.Sensors;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Priralin.Gps.Droid.Google.Extensions;

namespace Priralin.Gps.Droid.Google;

public class GpsManagerGoogle :
    IGpsManager
{
    readonly IFusedLocationProviderClient client;
    /// <summary>
    /// The same instance is registered with the client and feeds both observables, so subscribers
    /// stay attached across stop and start cycles.
    /// </summary>
    readonly LocationCallbackInternal locationCallback = new LocationCallbackInternal();
    public GpsManagerGoogle(Context context) => this.client = LocationServices.GetFusedLocationProviderClient(context);


    class LocationCallbackInternal : LocationCallbackBase
    {
        readonly Subject<Location> onLocationResult = new();
        readonly Subject<LocationAvailability> onLocationAvailability = new();

        /// <summary>
        /// Lets the Android runtime wrap an existing Java-side instance from its JNI handle.
        /// </summary>
        public LocationCallbackInternal(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public LocationCallbackInternal() { }

        public IObservable<Location> LocationResult => this.onLocationResult.AsObservable();
        public IObservable<LocationAvailability> LocationAvailability => this.onLocationAvailability.AsObservable();

        public override void OnLocationResult(LocationResult result)
        {
            base.OnLocationResult(result);
            // Only the newest location of each batch is published; any earlier locations in the
            // same result are dropped.
            this.onLocationResult.OnNext(result.LastLocation.ToNet());
        }
        public override void OnLocationAvailability(LocationAvailability locationAvailability)
        {
            base.OnLocationAvailability(locationAvailability);
            this.onLocationAvailability.OnNext(locationAvailability);
        }
    }


    public bool IsListening { get; private set; }

#pragma warning disable CA1416

    public async Task<Location?> GetLastReadingAsync()
    {
        try
        {
            var location = await this.client.GetLastLocationAsync();
            if (location == null)
                return null;

            // Only latitude and longitude are copied into the returned Location.
            return new Location(
                location.Latitude,
                location.Longitude
            );
        }
        catch
        {
            return null;
        }
    }


    public async Task<bool> GetLocationAvailabilityAsync()
    {
        try
        {
            var availability = await this.client.GetLocationAvailabilityAsync();
            // A null availability counts as unavailable.
            return availability?.IsLocationAvailable ?? false;
        }
        catch
        {
            return false;
        }
    }

    public IObservable<Location> WhenReading() => this.locationCallback.LocationResult;
    public IObservable<bool> WhenIsLocationAvailable() => this.locationCallback
        .LocationAvailability
        .Select(l => l.IsLocationAvailable);


    public async Task StartListener(GpsRequest? request = null)
    {
        if (this.IsListening)
            return;

        request ??= new();
        // The cast truncates fractional milliseconds; for example, an interval of 1.5 s becomes
        // 1500 and 2.0004 s becomes 2000.
        var builder = new LocationRequest
            .Builder(GetPriority(request.Priority), (long)request.Interval.TotalMilliseconds);

        if (request.ThrottledInterval != null)
            builder.SetMinUpdateIntervalMillis((long)request.ThrottledInterval.Value.TotalMilliseconds);

        if (request.MinimumDistance != null)
            builder.SetMinUpdateDistanceMeters((float)request.MinimumDistance.TotalMeters);

        await this.client.RequestLocationUpdates(
            builder.Build(),
            this.locationCallback,
            null
        );
        // Set only after the request call returns without throwing; if it throws, the exception
        // reaches the caller, IsListening stays false and a later call can try again.
        this.IsListening = true;
    }


    public async Task StopListener()
    {
        if (!this.IsListening)
            return;

        try
        {
            await this.client.RemoveLocationUpdates(this.locationCallback);
        }
        catch {}

        // Failures to remove updates are swallowed above, so the flag is cleared even when
        // unregistering threw.
        this.IsListening = false;
    }


    /// <summary>
    /// Every value other than Highest or Lowest, including any added later, maps to balanced power
    /// accuracy.
    /// </summary>
    static int GetPriority(GpsPriority priority) => priority switch
    {
        GpsPriority.Highest => LocationRequest.PriorityHighAccuracy,
        GpsPriority.Lowest => LocationRequest.PriorityLowPower,
        _ => LocationRequest.PriorityBalancedPowerAccuracy
    };
}
