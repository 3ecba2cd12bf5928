/*
 * Toggles for built-in map controls and gesture handling, reached through ICompatMap.UiSettings;
 * SetAllGesturesEnabled sets gestures in one call.
 */
namespace MapsCompat.Maps
{
    public interface IUiSettings
    {
        bool CompassEnabled { get; set; }

        bool MapToolbarEnabled { get; set; }

        bool RotateGesturesEnabled { get; set; }

        bool ScrollGesturesEnabled { get; set; }

        bool TiltGesturesEnabled { get; set; }

        bool ZoomControlsEnabled { get; set; }

        bool ZoomGesturesEnabled { get; set; }

        bool IndoorLevelPickerEnabled { get; set; }

        bool MyLocationButtonEnabled { get; set; }

        void SetAllGesturesEnabled(bool value);
    }
}
