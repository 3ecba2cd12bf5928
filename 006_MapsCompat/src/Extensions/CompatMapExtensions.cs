/*
 * Moves the camera so a given position sits a pixel offset away from the screen point it would
 * otherwise occupy at the requested zoom. It zooms to the target first, because the projection's
 * pixel scale depends on zoom. It then measures the offset there and converts the shifted point
 * back to coordinates.
 */
using Android.Graphics;
using MapsCompat.Maps;
using MapsCompat.Model;

namespace MapsCompat.Extensions
{
    public static class CompatMapExtensions
    {
        public static void MoveCameraWithOffset(this ICompatMap self, LatLng position, Point offset, float zoom)
        {
            // Saved so the temporary zoom can be undone before the final combined move.
            var previousZoom = self.CameraPosition.Zoom;

            self.MoveCamera(CameraUpdateFactory.ZoomTo(zoom));
            // Screen point taken at the target zoom, where the offset is measured.
            var unoffsetedPoint = self.Projection.ToScreenLocation(position);
            var offsetedPoint = new Point(unoffsetedPoint);
            offsetedPoint.X += offset.X;
            offsetedPoint.Y += offset.Y;

            var offsetedPos = self.Projection.FromScreenLocation(offsetedPoint);
            self.MoveCamera(CameraUpdateFactory.ZoomTo(previousZoom));
            self.MoveCamera(CameraUpdateFactory.NewLatLngZoom(offsetedPos, zoom));
        }
    }
}
