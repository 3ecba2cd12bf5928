/*
 * Exposes a native map's UI controls and gesture switches through the shared IUiSettings
 * interface. Each property reads or writes the native map's UiSettings object on every access, so
 * nothing is cached here and changes apply to the live map.
 */
namespace GoogleMaps
{
    using Android.Gms.Maps;
    using MapsCompat.Maps;

    public class UiSettings : IUiSettings
    {
        private readonly GoogleMap _map;

        public UiSettings(GoogleMap map)
        {
            _map = map;
        }

        public bool CompassEnabled
        {
            get => _map.UiSettings.CompassEnabled;
            set => _map.UiSettings.CompassEnabled = value;
        }

        public bool MapToolbarEnabled
        {
            get => _map.UiSettings.MapToolbarEnabled;
            set => _map.UiSettings.MapToolbarEnabled = value;
        }

        public bool RotateGesturesEnabled
        {
            get => _map.UiSettings.RotateGesturesEnabled;
            set => _map.UiSettings.RotateGesturesEnabled = value;
        }

        public bool ScrollGesturesEnabled
        {
            get => _map.UiSettings.ScrollGesturesEnabled;
            set => _map.UiSettings.ScrollGesturesEnabled = value;
        }

        public bool TiltGesturesEnabled
        {
            get => _map.UiSettings.TiltGesturesEnabled;
            set => _map.UiSettings.TiltGesturesEnabled = value;
        }

        public bool ZoomControlsEnabled
        {
            get => _map.UiSettings.ZoomControlsEnabled;
            set => _map.UiSettings.ZoomControlsEnabled = value;
        }

        public bool ZoomGesturesEnabled
        {
            get => _map.UiSettings.ZoomGesturesEnabled;
            set => _map.UiSettings.ZoomGesturesEnabled = value;
        }

        public bool IndoorLevelPickerEnabled
        {
            get => _map.UiSettings.IndoorLevelPickerEnabled;
            set => _map.UiSettings.IndoorLevelPickerEnabled = value;
        }

        /// <summary>
        /// The native button appears only when the map's my-location layer is enabled too, which
        /// Map.MyLocationEnabled controls.
        /// </summary>
        public bool MyLocationButtonEnabled
        {
            get => _map.UiSettings.MyLocationButtonEnabled;
            set => _map.UiSettings.MyLocationButtonEnabled = value;
        }

        /// <summary>
        /// Turns scroll, zoom, tilt and rotate gestures on or off together; each one can still be
        /// changed afterwards through its own property.
        /// </summary>
        public void SetAllGesturesEnabled(bool value)
        {
            _map.UiSettings.SetAllGesturesEnabled(value);
        }
    }
}
