/*
 * GetResourcesAsync first reads the cache entry for the language and returns it while it is less
 * than an hour old. Otherwise it fetches from the server. A good answer is stored with the current
 * time and returned. A failed fetch returns whatever was cached, or no groups at all.
 * GetResourcesFromCacheAsync only reads the entry and never fetches. Both methods find the entry
 * through GetItemsKey.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Priralin.Core.Api;
using Priralin.Core.Dto;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Tormelia.Core.Extended.Cache;

namespace Priralin.Core.Repositories;

/// <summary>
/// Help resources per language from h113_resources.php on BaseUrl, cached per language for an hour;
/// a failed fetch falls back to the cache.
/// </summary>
public class ResourceRepository : IResourceRepository
{
  /// <summary>
  /// The language code is appended, e.g. "en" gives "resource_items_en".
  /// </summary>
  public const string ItemsKeyPrefix = "resource_items_";

  private readonly IHttpClientFactory _httpClientFactory;
  private readonly ICache _cache;
  private readonly IApiConfiguration _apiConfiguration;
  private readonly ILogger<ResourceRepository> _logger;

  public ResourceRepository(IHttpClientFactory httpClientFactory, ICache cache,
    IApiConfiguration apiConfiguration, ILogger<ResourceRepository> logger)
  {
    _httpClientFactory = httpClientFactory;
    _cache = cache;
    _apiConfiguration = apiConfiguration;
    _logger = logger;
  }

  public async Task<Dto.Resources> GetResourcesFromCacheAsync(string languageCode)
  {
    // With no entry this yields ResourcesCacheItem.Empty, so callers get an empty Groups array
    // rather than null.
    ResourcesCacheItem cached = await _cache
      .GetObjectOrDefaultAsync(GetItemsKey(languageCode), ResourcesCacheItem.Empty).ConfigureAwait(false);

    return cached.Resources;
  }

  public async Task<Dto.Resources> GetResourcesAsync(string languageCode)
  {
    var key = GetItemsKey(languageCode);
    ResourcesCacheItem cached =
      await _cache.GetObjectOrDefaultAsync(key, ResourcesCacheItem.Empty).ConfigureAwait(false);

    // Empty never counts as fresh. Example: an entry cached at 10:00 is returned at 10:45 (0.75
    // h), but at 11:00 its age is 1.0 h and it is fetched again.
    if (!ReferenceEquals(cached, ResourcesCacheItem.Empty) && (DateTime.Now - cached.CreatedAt).TotalHours < 1)
    {
      return cached.Resources;
    }

    var network = await FetchFromNetworkAsync(languageCode).ConfigureAwait(false);
    if (network == null)
    {
      _logger.LogInformation("Failed to get resources from server. Trying to return from cache");
      // A stale entry is returned but not rewritten, so the next call tries the server again.
      return cached.Resources;
    }

    await _cache.InsertObjectAsync(key, new ResourcesCacheItem(DateTime.Now, network)).ConfigureAwait(false);

    return network;
  }

  private static string GetItemsKey(string languageCode) => ItemsKeyPrefix + languageCode;

  private async Task<Dto.Resources?> FetchFromNetworkAsync(string languageCode)
  {
    try
    {
      // The client is created under the name BaseUrl. The language is escaped before it goes into
      // the query string.
      HttpResponseMessage response =
        await _httpClientFactory.CreateClient(_apiConfiguration.BaseUrl)
          .GetAsync("h113_resources.php?language=" + Uri.EscapeDataString(languageCode)).ConfigureAwait(false);
      // A non-success status throws, and the catch below turns it into null.
      response.EnsureSuccessStatusCode();

      var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
      var data = JsonConvert.DeserializeObject<Dto.Resources>(str);
      // A body without Groups counts as a failure, so it is never cached.
      if (data?.Groups == null)
      {
        _logger.LogWarning("Failed to get resources: empty answer");
        return null;
      }

      return data;
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Failed to get resources");
      return null;
    }
  }
}
