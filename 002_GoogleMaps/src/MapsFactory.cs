/*
 * Creates a native map view together with an object that forwards the host's lifecycle calls to it
 * and delivers the ready map. Map loading starts as soon as the view is created. OnMapReadyHelper
 * joins the native ready callback with the caller's request, whichever of the two comes first. The
 * host must forward lifecycle events such as OnCreate and OnResume for the view to work.
 */
namespace GoogleMaps
{
    using System;
    using Android.Content;
    using Android.Gms.Maps;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using MapsCompat;
    using MapsCompat.Maps;
    using Object = Java.Lang.Object;

    public class MapsFactory : IMapFactory
    {
        public (View, IMapLifecycle) CreateMapView(Context context)
        {
            var mapView = new MapView(context);
            var mapLifecycle = new MapLifecycle(mapView);

            return (mapView, mapLifecycle);
        }

        private class MapLifecycle : Object, IMapLifecycle
        {
            private readonly MapView _mapView;
            private readonly OnMapReadyHelper _onMapReadyHelper = new OnMapReadyHelper();

            public MapLifecycle(MapView mapView)
            {
                _mapView = mapView;
                // Requesting the map here, before anyone asks for it, means the helper may already
                // hold the map when GetMapAsync is called.
                _mapView.GetMapAsync(_onMapReadyHelper);
            }

            public void GetMapAsync(IOnMapReady onMapReady)
            {
                _onMapReadyHelper.SetOnMapReady(onMapReady);
            }

            public void OnCreate(Bundle savedInstanceState)
            {
                _mapView.OnCreate(savedInstanceState);
            }

            public void OnDestroy()
            {
                // Drops the wrapped map first, so a later GetMapAsync does not receive a map whose
                // view has been destroyed.
                _onMapReadyHelper.Clean();
                _mapView.OnDestroy();
            }

            public void OnLowMemory()
            {
                _mapView.OnLowMemory();
            }

            public void OnPause()
            {
                _mapView.OnPause();
            }

            public void OnResume()
            {
                _mapView.OnResume();
            }

            public void OnSaveInstanceState(Bundle outState)
            {
                _mapView.OnSaveInstanceState(outState);
            }

            public void OnStart()
            {
                _mapView.OnStart();
            }

            public void OnStop()
            {
                _mapView.OnStop();
            }
        }

        private class OnMapReadyHelper : Object, IOnMapReadyCallback
        {
            private IOnMapReady? _onMapReady;
            private ICompatMap? _compatMap;

            /// <summary>
            /// If the map is ready already, the callback runs at once and is not stored; otherwise
            /// it is kept, replacing any earlier one, until the native callback arrives.
            /// </summary>
            public void SetOnMapReady(IOnMapReady onMapReady)
            {
                if (_compatMap != null)
                {
                    onMapReady.OnMapReady(_compatMap);
                    return;
                }

                _onMapReady = onMapReady;
            }

            public void OnMapReady(GoogleMap map)
            {
                // Each native ready call creates a new Map wrapper and passes it to the stored
                // callback, if there is one.
                _compatMap = new Map(map);
                _onMapReady?.OnMapReady(_compatMap);
            }

            public void Clean()
            {
                _compatMap = null;
            }
        }
    }
}
