/*
 * Opens map locations for shared code. Every IMap call on MapCompactImpl is forwarded to a nested
 * GoogleMap, which passes it on to the MAUI static Map API. The file also holds a provider-based
 * launcher. In it, each navigation provider turns coordinates and launch options into an app or
 * web URI, and a manager starts the first URI that an installed activity can handle.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Uri = Android.Net.Uri;

namespace Priralin.Droid.Services;

public class MapCompactImpl : IMap
{
    private readonly IMap _map;

    /// <summary>
    /// The context parameter is not stored, because the wrapped map takes none.
    /// </summary>
    public MapCompactImpl(Context context)
    {
        _map = new GoogleMap();
    }

    public Task OpenAsync(Location location)
    {
        return _map.OpenAsync(location);
    }

    public Task OpenAsync(Location location, MapLaunchOptions options)
    {
        return _map.OpenAsync(location, options);
    }

    public Task OpenAsync(double latitude, double longitude)
    {
        return _map.OpenAsync(latitude, longitude);
    }

    public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        return _map.OpenAsync(latitude, longitude, options);
    }

    public Task OpenAsync(Placemark placemark)
    {
        return _map.OpenAsync(placemark);
    }

    public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
    {
        return _map.OpenAsync(placemark, options);
    }

    public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
    {
        return _map.TryOpenAsync(latitude, longitude, options);
    }

    public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
    {
        return _map.TryOpenAsync(placemark, options);
    }

    private class GoogleMap : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            return Map.OpenAsync(latitude, longitude, options);
        }

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            return Map.OpenAsync(placemark, options);
        }

        public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            return Map.TryOpenAsync(latitude, longitude, options);
        }

        public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            return Map.TryOpenAsync(placemark, options);
        }
    }

    /// <summary>
    /// Turns a navigation mode into a Google Maps travelmode query fragment that starts with its
    /// own ampersand; None and any other value give an empty string.
    /// </summary>
    private static string GetMode(NavigationMode mode)
    {
        return mode switch
        {
            NavigationMode.Bicycling => "&travelmode=bicycling",
            NavigationMode.Driving => "&travelmode=driving",
            NavigationMode.Walking => "&travelmode=walking",
            _ => string.Empty
        };
    }

    private class MapsNavigationProviderManager
    {
        private readonly Context _context;
        private readonly INavigationProvider[] _providers;

        public MapsNavigationProviderManager(Context context, params INavigationProvider[] providers)
        {
            _context = context;
            _providers = providers;
        }

        /// <summary>
        /// Select is lazy and Any stops at the first true, so providers are tried in array order
        /// and later ones are neither built nor launched. For example, if the first URI has no
        /// handler and the second has one, only the second starts.
        /// </summary>
        public Task PlatformOpenMapsAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var uris = _providers.Select(provider => provider.CreateUriForNavigation(latitude, longitude, options));

            if (uris.Any(TryStartIntent))
                return Task.CompletedTask;

            // Reached when no URI resolves, including when the manager was built with no
            // providers.
            throw new NotSupportedException("Didn't find any provider to handle the navigation.");
        }

        private bool TryStartIntent(string uri)
        {
            var intent = new Intent(Intent.ActionView, Uri.Parse(uri));
            var flags = ActivityFlags.ClearTop | ActivityFlags.NewTask;
            // On API 24 and later, LaunchAdjacent asks for the map to open next to this app in
            // split-screen mode.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N) flags |= ActivityFlags.LaunchAdjacent;
            intent.SetFlags(flags);

            // A null result means no installed activity accepts the intent, so this provider is
            // skipped without calling StartActivity, which would otherwise throw
            // ActivityNotFoundException.
            if (intent.ResolveActivity(_context.PackageManager) is null)
                return false;

            _context.StartActivity(intent);
            return true;
        }
    }

    private class PetalNavigationProvider : INavigationProvider
    {
        public string CreateUriForNavigation(double latitude, double longitude, MapLaunchOptions options)
        {
            // InvariantCulture keeps the decimal point; under a comma-decimal culture 59.5 would
            // print as "59,5" and clash with the comma that separates latitude from longitude.
            var latitudeString = latitude.ToString(CultureInfo.InvariantCulture);
            var longitudeString = longitude.ToString(CultureInfo.InvariantCulture);

            string uri;
            // Without a navigation mode, the result is a bare "lat,lon" with an optional
            // URI-encoded name in parentheses; for example, 59.5, 10.25 and "A B" give
            // "59.5,10.25(A%20B)". Otherwise it is a mapapp navigation URI with a type parameter.
            if (options.NavigationMode == NavigationMode.None)
            {
                uri = latitudeString + "," + longitudeString;

                if (!string.IsNullOrWhiteSpace(options.Name))
                    uri = uri + "(" + Uri.Encode(options.Name) + ")";
            }
            else
            {
                uri = $"mapapp://navigation?daddr={latitudeString},{longitudeString}{GetMode(options.NavigationMode)}";
            }

            return uri;
        }

        private static string GetMode(NavigationMode mode)
        {
            return mode switch
            {
                NavigationMode.Bicycling => "&type=bicycle",
                NavigationMode.Driving => "&type=drive",
                NavigationMode.Walking => "&type=walk",
                _ => string.Empty
            };
        }
    }

    private class WazeNavigationProvider : INavigationProvider
    {
        public string CreateUriForNavigation(double latitude, double longitude, MapLaunchOptions options)
        {
            var latitudeString = latitude.ToString(CultureInfo.InvariantCulture);
            var longitudeString = longitude.ToString(CultureInfo.InvariantCulture);

            // Waze always gets navigate=yes and ignores the options, including the name and the
            // navigation mode.
            return $"waze://?ll={latitudeString},{longitudeString}&navigate=yes";
        }
    }

    private class BrowserGoogleNavigationProvider : INavigationProvider
    {
        public string CreateUriForNavigation(double latitude, double longitude, MapLaunchOptions options)
        {
            var latitudeString = latitude.ToString(CultureInfo.InvariantCulture);
            var longitudeString = longitude.ToString(CultureInfo.InvariantCulture);
            // The mode comes from the outer GetMode, so it carries the Google travelmode key,
            // while the destination is the coordinate pair.
            var mode = GetMode(options.NavigationMode);
            var uri =
                $"https://www.google.com/maps/dir/?api=1&{mode}&layer=traffic&destination={latitudeString},{longitudeString}";

            return uri;
        }
    }

    private interface INavigationProvider
    {
        string CreateUriForNavigation(double latitude, double longitude, MapLaunchOptions options);
    }
}
