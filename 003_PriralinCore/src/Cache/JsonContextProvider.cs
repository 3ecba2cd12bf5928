using System.Text.Json.Serialization;
using Priralin.Core.Repositories;

namespace Priralin.Core.Cache;

/// <summary>
/// Gives the cached defibrillators and the per-language help resources their generated context.
/// </summary>
public class JsonContextProvider : IJsonContextProvider
{
    public JsonSerializerContext? GetJsonContext(string key)
    {
        if (key == DefibrillatorRepository.ItemsKey ||
            key.StartsWith(ResourceRepository.ItemsKeyPrefix, StringComparison.Ordinal))
        {
            return CacheJsonContext.Default;
        }

        return null;
    }
}

[JsonSerializable(typeof(DefibrillatorCacheItem))]
[JsonSerializable(typeof(ResourcesCacheItem))]
internal partial class CacheJsonContext : JsonSerializerContext
{
}
