/*
 * Supplies the localized compass-direction words and the degree, minute and second labels that
 * shared coordinate formatting uses, reading each from Android string resources on every access.
 */
using Android.Content;
using Priralin.Core.Services;

namespace Priralin.Droid.Services;

public class CoordinateServiceLocalization : ICoordinateServiceLocalization
{
    private readonly Context? _context;

    public CoordinateServiceLocalization(Context? context)
    {
        _context = context;
    }

    /// <summary>
    /// The null-forgiving dereference means a context passed in as null is only noticed here, as a
    /// NullReferenceException on the first property read.
    /// </summary>
    public string North => _context!.GetString(Resource.String.long_north);
    public string South => _context!.GetString(Resource.String.long_south);
    public string East => _context!.GetString(Resource.String.long_east);
    public string West => _context!.GetString(Resource.String.long_west);
    public string Degrees => _context!.GetString(Resource.String.degrees);
    public string Minutes => _context!.GetString(Resource.String.minutes);
    public string Seconds => _context!.GetString(Resource.String.seconds);
}
