/*
 * Which map layer is shown; AppState starts with Street.
 */
namespace Priralin.Core.Models;

public enum MapType
{
    Street,
    Satellite,
    Terrain,
}
