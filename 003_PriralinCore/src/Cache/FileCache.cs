/*
 * Saves and loads objects as JSON files, one per key, in a "file_cache" folder under the app cache
 * directory. Both public methods build the path with GetFile, ask the provider for a serializer
 * context for that key, and otherwise use reflection-based System.Text.Json. Exceptions are logged
 * and swallowed rather than thrown.
 */
using System;
using System.IO;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using Tormelia.Core.Extended.Cache;

namespace Priralin.Core.Cache;

public class FileCache : ICache
{
    private readonly IJsonContextProvider _jsonContextProvider;
    private readonly ILogger<FileCache> _logger;

    public FileCache(IJsonContextProvider jsonContextProvider, ILogger<FileCache> logger)
    {
        _jsonContextProvider = jsonContextProvider;
        _logger = logger;
    }

    /// <summary>
    /// A missing file, or any exception while opening or reading it, returns defaultValue.
    /// </summary>
    public async Task<T> GetObjectOrDefaultAsync<T>(string key, T defaultValue)
    {
        try
        {
            var path = GetFile(key);
            if (!File.Exists(path))
            {
                return defaultValue;
            }

            var jsonContext = _jsonContextProvider.GetJsonContext(key);

            await using var fileStream = File.OpenRead(path);
            // The ?? applies only to the context branch, where a JSON null yields defaultValue;
            // the other branch returns a deserialized null unchanged.
            return jsonContext is null
                ? await JsonSerializer.DeserializeAsync<T>(fileStream).ConfigureAwait(false)
                : (T?)await JsonSerializer.DeserializeAsync(fileStream, typeof(T), jsonContext).ConfigureAwait(false) ??
                  defaultValue;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to get object from cache with key {Key}", key);
            return defaultValue;
        }
    }

    public async Task<Unit> InsertObjectAsync(string key, object obj)
    {
        try
        {
            var path = GetFile(key);
            var directory = Path.GetDirectoryName(path)!;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var jsonContext = _jsonContextProvider.GetJsonContext(key);
            // FileMode.Create truncates any existing file, so inserting again replaces the stored
            // value.
            await using var fileStream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None);
            if (jsonContext is not null)
            {
                // Passing obj.GetType() serializes the runtime type rather than object.
                await JsonSerializer.SerializeAsync(fileStream, obj, obj.GetType(), jsonContext).ConfigureAwait(false);
            }
            else
            {
                await JsonSerializer.SerializeAsync(fileStream, obj, obj.GetType());
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to insert object to cache with key {Key}", key);
        }
        return Unit.Default;
    }

    /// <summary>
    /// For key "user" this gives &lt;CacheDirectory&gt;/file_cache/user.json.
    /// </summary>
    private static string GetFile(string key)
    {
        var fileName = $"{key}.json";
        return Path.Combine(FileSystem.Current.CacheDirectory, "file_cache", fileName);
    }
}
