/*
 * Fragment hosting a backend map view. OnCreateView asks MapFactory for the view and its lifecycle
 * object, and the fragment's later lifecycle callbacks are forwarded to that object. A GetMapAsync
 * request made before the view exists is stored and handed over once the view is created. Only the
 * latest such request is kept. OnDestroyView destroys the map and drops the view, so a recreated
 * view starts fresh.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MapsCompat.Model;

namespace MapsCompat.Maps
{
    public class SupportMapCompat : Fragment
    {
        private IOnMapReady _onMapReady;
        private IMapLifecycle _mapLifecycle;

        public View MapView { get; private set; }

        public void GetMapAsync(IOnMapReady onMapReady)
        {
            if (_mapLifecycle != null)
                _mapLifecycle.GetMapAsync(onMapReady);
            else // defer until MapView created
                _onMapReady = onMapReady;
        }

        public override void OnDestroy()
        {
            _mapLifecycle = null;
            _onMapReady = null;
            base.OnDestroy();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            _mapLifecycle?.OnLowMemory();
        }

        public override void OnPause()
        {
            base.OnPause();
            _mapLifecycle?.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapLifecycle?.OnResume();
        }

        public override void OnStart()
        {
            base.OnStart();
            _mapLifecycle?.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
            _mapLifecycle?.OnStop();
        }

        public sealed override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Without a registered factory the fragment shows no view, and every forwarded
            // callback does nothing because _mapLifecycle stays null.
            if (MapFactory.Factory == null) return null;
            (View map, var mapLifecycle) = MapFactory.CreateMapView(container?.Context ?? Context);

            MapView = map;
            _mapLifecycle = mapLifecycle;
            // The pending request is passed on before OnCreate and then cleared, so it is not
            // issued twice.
            if (_onMapReady != null)
            {
                _mapLifecycle?.GetMapAsync(_onMapReady);
                _onMapReady = null;
            }
            _mapLifecycle?.OnCreate(savedInstanceState);
            return map;
        }
        
        public override void OnDestroyView()
        {
            // The map's OnDestroy is tied to the view rather than the fragment, matching
            // OnCreateView, where its OnCreate was called.
            _mapLifecycle?.OnDestroy();
            _mapLifecycle = null;
            MapView = null;
            base.OnDestroyView();
        }
    }
}
