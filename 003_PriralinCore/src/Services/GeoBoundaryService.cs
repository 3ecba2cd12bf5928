/*
 * Tests whether a latitude/longitude point falls inside a boundary read from the embedded
 * "norway.wkt" resource. The geometry is parsed lazily on first use and kept in a static field;
 * answers are memoized per coordinate in a static concurrent dictionary shared by all callers.
 * Parsing and the containment test run through Task.Run, while a cached answer returns
 * synchronously.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Tormelia.Core.Extended;

namespace Priralin.Core.Services;

public class GeoBoundaryService
{
  private static readonly ConcurrentDictionary<Coordinate, bool> Cache = new ConcurrentDictionary<Coordinate, bool>();
  private static Geometry? _norwayGeometry;

  public static async ValueTask<bool> IsLocationInsideNorwayAsync(double lat, double lon)
  {
    GeometryFactory geoFactory = NtsGeometryServices.Instance.CreateGeometryFactory(srid: 4326);
    // Coordinate takes x then y, so longitude comes first here.
    Point point = geoFactory.CreatePoint(new Coordinate(lon, lat));
    // Lookup relies on exact double equality, so only a repeat of exactly the same lat/lon hits
    // the cache.
    if (Cache.TryGetValue(point.Coordinate, out bool inside))
    {
      return inside;
    }

    return await Task.Run(() =>
    {
      _norwayGeometry ??= LoadGeometry("norway.wkt");

      // With the resource missing, false is returned and not cached, so the load is tried again on
      // the next call.
      if (_norwayGeometry == null)
      {
        return false;
      }

      var contains = ContainsGeometry(_norwayGeometry, point);
      Cache[point.Coordinate] = contains;
      return contains;
    }).ConfigureAwait(false);
  }

  /// <summary>
  /// Recurses into collections and returns true as soon as any member contains the point, for
  /// example one island polygon inside a multipolygon.
  /// </summary>
  private static bool ContainsGeometry(Geometry geometry, Geometry point)
  {
    if (geometry is GeometryCollection _)
    {
      for (int i = 0; i < geometry.NumGeometries; i++)
      {
        var geometryN = geometry.GetGeometryN(i);

        if (geometryN == null)
        {
          continue;
        }

        if (ContainsGeometry(geometryN, point))
        {
          return true;
        }
      }

      return false;
    }

    // Under the Contains predicate, a point lying exactly on the boundary line is not counted as
    // inside.
    return geometry.Contains(point);
  }

  private static Geometry? LoadGeometry(string name)
  {
    var resource = ResourceLoader.GetEmbeddedResourceStream(typeof(GeoBoundaryService).Assembly, name);

    if (resource is null)
    {
      return null;
    }

    using StreamReader reader = new StreamReader(resource);
    var data = reader.ReadToEnd();

    return new WKTReader().Read(data);
  }
}
