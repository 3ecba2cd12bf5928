/*
 * Returns new, empty marker options, wrapped for the shared interface, on each call.
 */
namespace GoogleMaps
{
    using MapsCompat.Model;

    internal class MarkerOptionsFactory : IMarkerOptionsFactory
    {
        public IMarkerOptions Create()
        {
            return new MarkerOptionsWrapper();
        }
    }
}
