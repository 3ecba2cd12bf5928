using System.Reactive;

namespace Tormelia.Core.Extended.Cache;

/// <summary>
/// Key/value object cache.
/// </summary>
public interface ICache
{
    Task<T> GetObjectOrDefaultAsync<T>(string key, T defaultValue);
    Task<Unit> InsertObjectAsync(string key, object obj);
}
