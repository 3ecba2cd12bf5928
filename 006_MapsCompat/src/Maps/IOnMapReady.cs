/*
 * Callback that receives the map once GetMapAsync has it ready.
 */
namespace MapsCompat.Maps
{
    public interface IOnMapReady
    {
        void OnMapReady(ICompatMap map);
    }
}
