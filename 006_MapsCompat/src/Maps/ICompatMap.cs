/*
 * Backend-neutral map contract. Callers read camera state and projection and change the camera
 * with ICameraUpdate values from CameraUpdateFactory. They add markers from MarkerOptions and
 * register listener objects whose interfaces are nested here. NativeMap exposes the backend map
 * object for anything the contract lacks. The map is disposable, so whoever owns it releases it
 * when done.
 */
using Android.Views;
using MapsCompat.Model;
using System;

namespace MapsCompat.Maps
{
    public interface ICompatMap : IDisposable
    {
        object NativeMap { get; }
        /// <summary>
        /// Converts between screen pixels and coordinates for the current camera.
        /// MoveCameraWithOffset relies on it reflecting a camera just changed with MoveCamera.
        /// </summary>
        IProjection Projection { get; }

        MapType MapType { get; set; }

        CameraPosition CameraPosition { get; }

        bool MyLocationEnabled { get; set; }
        bool IsIndoorEnabled { get; }

        float MaxZoomLevel { get; }

        float MinZoomLevel { get; }

        IUiSettings UiSettings { get; }

        /// <summary>
        /// Returns the marker handle needed later for SetIcon, tags and Remove.
        /// </summary>
        IMarker AddMarker(MarkerOptions markerOptions);

        void SetMaxZoomPreference(float maxZoom);

        void SetMinZoomPreference(float minZoom);

        void ResetMinMaxZoomPreference();

        void AnimateCamera(ICameraUpdate cameraUpdate);

        void MoveCamera(ICameraUpdate cameraUpdate);

        bool SetMapStyle(IMapStyleOptions mapStyleOptions);

        void SetOnCameraIdleListener(IOnCameraIdleListener onCameraIdleListener);

        void SetOnCameraMoveListener(IOnCameraMoveListener onCameraMoveListener);

        void SetOnCameraMoveStartedListener(IOnCameraMoveStartedListener onCameraMoveStartedListener);

        void SetInfoWindowAdapter(IInfoWindowAdapter infoWindowAdapter);

        void SetOnMapClickListener(IOnMapClickListener mapClickListener);

        interface IInfoWindowAdapter
        {
            View GetInfoContents(IMarker marker);
            View GetInfoWindow(IMarker marker);
        }

        interface IOnCameraIdleListener
        {
            void OnCameraIdle();
        }

        interface IOnCameraMoveListener
        {
            void OnCameraMove();
        }

        interface IOnCameraMoveStartedListener
        {
            void OnCameraMoveStarted(AnimationReason reason);

            /// <summary>
            /// Values start at 1, while CameraMoveReason members start at 0, so casting between the
            /// two enums shifts every value by one.
            /// </summary>
            public enum AnimationReason
            {
                Gesture = 1,
                ApiAnimation = 2,
                Developer = 3,
            }
        }


        interface IOnInfoWindowClickListener
        {
            void OnInfoWindowClick(IMarker marker);
        }

        interface IOnInfoWindowLongClickListener
        {
            void OnInfoWindowLongClick(IMarker marker);
        }

        interface IOnMapClickListener
        {
            void OnMapClick(LatLng point);
        }

        interface IOnMarkerClickListener
        {
            bool OnMarkerClick(IMarker marker);
        }

        interface IOnMarkerDragListener
        {
            void OnMarkerDragStart(IMarker marker);
            void OnMarkerDrag(IMarker marker);
            void OnMarkerDragEnd(IMarker marker);
        }
    }
}
