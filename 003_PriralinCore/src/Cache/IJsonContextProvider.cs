using System.Text.Json.Serialization;

namespace Priralin.Core.Cache;

public interface IJsonContextProvider
{
    /// <summary>
    /// The source-generated JSON context for the object cached under <paramref name="key"/>, or
    /// null to use reflection.
    /// </summary>
    JsonSerializerContext? GetJsonContext(string key);
}
