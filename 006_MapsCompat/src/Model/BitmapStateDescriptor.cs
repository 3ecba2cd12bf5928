/*
 * Read-only pairing of an integer marker state with the icon options to draw for it, produced by
 * BitmapDescriptorBuilder.
 */
namespace MapsCompat.Model
{
    /// <summary>Store marker icon parameters</summary>
    public class BitmapStateDescriptor
    {
        public int State { get; }
        public MarkerIconOptions MarkerIconOptions { get; }

        public BitmapStateDescriptor(int state, MarkerIconOptions markerIconOptions)
        {
            State = state;
            MarkerIconOptions = markerIconOptions;
        }
    }
}
