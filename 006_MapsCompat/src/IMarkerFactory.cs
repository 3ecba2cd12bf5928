/*
 * Contract for rendering a marker icon bitmap from icon options.
 */
using Android.Graphics;
using MapsCompat.Model;

namespace MapsCompat
{
    public interface IMarkerFactory
    {
        Bitmap MakeIcon(MarkerIconOptions options);
    }
}
