using System.Reflection;

namespace Tormelia.Core.Extended;

public static class ResourceLoader
{
    /// <summary>
    /// Opens the embedded resource whose manifest name is <paramref name="name"/> or ends with
    /// ".name"; null when there is none.
    /// </summary>
    public static Stream? GetEmbeddedResourceStream(Assembly assembly, string name)
    {
        var resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(n => n == name || n.EndsWith("." + name, StringComparison.Ordinal));
        return resourceName is null ? null : assembly.GetManifestResourceStream(resourceName);
    }
}
