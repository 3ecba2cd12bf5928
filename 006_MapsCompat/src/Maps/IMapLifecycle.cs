/*
 * Host lifecycle callbacks that SupportMapCompat forwards to the map view, plus GetMapAsync to
 * request the ready map.
 */
using Android.OS;

namespace MapsCompat.Maps
{
    public interface IMapLifecycle
    {
        void GetMapAsync(IOnMapReady onMapReady);
        void OnCreate(Bundle savedInstanceState);
        void OnDestroy();

        void OnLowMemory();

        void OnPause();

        void OnResume();

        void OnSaveInstanceState(Bundle outState);

        void OnStart();

        void OnStop();
    }
}
