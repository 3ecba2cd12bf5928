/*
 * Supplies the localized labels shown for a resource entry, such as its title and its call, map,
 * phone, email, website and address texts, reading each from Android string resources anew on
 * every property access.
 */
using Android.Content;
using Priralin.Core.Localization;

namespace Priralin.Droid.Services;

public class ResourcesLocalization : IResourcesLocalization
{
    private readonly Context _context;

    public ResourcesLocalization(Context context)
    {
        _context = context;
    }

    public string ResourceTitle => _context.GetString(Resource.String.resource_contact);

    public string Call => _context.GetString(Resource.String.resource_call);

    public string Map => _context.GetString(Resource.String.resource_map);

    public string Phone => _context.GetString(Resource.String.resource_phone);

    public string Email => _context.GetString(Resource.String.resource_email);

    public string Website => _context.GetString(Resource.String.resource_website);

    public string Address => _context.GetString(Resource.String.resource_address);
}
