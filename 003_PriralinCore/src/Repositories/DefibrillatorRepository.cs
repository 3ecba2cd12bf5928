/*
 * Loads the defibrillator list from a configured HTTP server and keeps it in a cache under one
 * fixed key, stamped with local time. GetItemsAsync serves the cached copy while it is under an
 * hour old, otherwise fetches, stores the fresh list and returns it. If the fetch fails it falls
 * back to whatever the cache holds, which may be an empty array. FetchFromNetworkAsync reports
 * failures through a result flag rather than throwing, so callers only branch on Success.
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

public class DefibrillatorRepository : IDefibrillatorRepository
{
  public const string ItemsKey = "defibrillator_items";

  private readonly IHttpClientFactory _httpClientFactory;
  private readonly ICache _cache;
  private readonly IApiConfiguration _apiConfiguration;
  private readonly ILogger<DefibrillatorRepository> _logger;

  public DefibrillatorRepository(IHttpClientFactory httpClientFactory, ICache cache,
    IApiConfiguration apiConfiguration, ILogger<DefibrillatorRepository> logger)
  {
    _httpClientFactory = httpClientFactory;
    _cache = cache;
    _apiConfiguration = apiConfiguration;
    _logger = logger;
  }

  /// <summary>
  /// Reads only the cache and never the network; on a miss it returns the empty array from the
  /// Empty default.
  /// </summary>
  public async Task<Defibrillator[]> GetItemsFromCacheAsync()
  {
    DefibrillatorCacheItem cached =
      await _cache.GetObjectOrDefaultAsync(ItemsKey, DefibrillatorCacheItem.Empty).ConfigureAwait(false);

    return cached.Items;
  }


  public async Task<Defibrillator[]> GetItemsAsync(bool forceRefresh = false)
  {
    DefibrillatorCacheItem? cached = null;
    if (!forceRefresh)
    {
      cached = await _cache.GetObjectOrDefaultAsync(ItemsKey, DefibrillatorCacheItem.Empty)
        .ConfigureAwait(false);

      //This validates if the cache has a set value
      if (!ReferenceEquals(cached, DefibrillatorCacheItem.Empty))
      {
        //If the cache has a timestamp that is younger than 1 hour we should use it instead of loading from network.
        if ((DateTime.Now - cached.CreatedAt).TotalHours < 1)
        {
          return cached.Items;
        }
      }
    }

    // Reached when a refresh is forced, the cache is empty, or the entry is an hour old or more.
    var network = await FetchFromNetworkAsync().ConfigureAwait(false);

    if (!network.Success)
    {
      _logger.LogInformation("Failed to get defibrillators from server. Trying to return from cache");
      // cached is still null only when forceRefresh was true, so the cache is read here just in
      // that case. A stale entry read above is reused: for example, items cached three hours ago
      // are returned when the server is unreachable.
      cached ??= await _cache.GetObjectOrDefaultAsync(ItemsKey, DefibrillatorCacheItem.Empty);
      return cached.Items;
    }

    _logger.LogDebug("Sync defibrillators with cache items -> {Length}",
      network.Defibrillators.Length);
    // The stamp uses DateTime.Now, the same clock the one-hour check above subtracts from.
    await _cache.InsertObjectAsync(ItemsKey, new DefibrillatorCacheItem(DateTime.Now, network.Defibrillators));

    return network.Defibrillators;
  }

  private async Task<DefibrillatorNetworkResponse> FetchFromNetworkAsync()
  {
    try
    {
      // Template giving DeserializeAnonymousType the expected JSON shape and property types.
      var defaultResult = new
      {
        success = false,
        error_message = "",
        error_message_en = "",
        disablewarningsnet = false,
        hjerte = Array.Empty<Defibrillator>()
      };
      HttpResponseMessage response =
        await _httpClientFactory.CreateClient(_apiConfiguration.DefibrillatorProviderServerUrl)
          .GetAsync("h113_hjertestarter.json").ConfigureAwait(false);
      // A non-success status code throws here and is turned into a failed result by the catch
      // below.
      response.EnsureSuccessStatusCode();

      var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

      // An empty body counts as success with zero items, so the caller stores an empty list in the
      // cache.
      if (string.IsNullOrEmpty(str))
      {
        return new DefibrillatorNetworkResponse(true);
      }

      var data = JsonConvert.DeserializeAnonymousType(str, defaultResult)!;

      // Failure needs both conditions: a payload with success false but a non-empty hjerte array
      // is still accepted.
      if (!data.success && data.hjerte.Length == 0)
      {
        _logger.LogWarning("Failed to get defibrillator.\n{Message}", data.error_message);
        return new DefibrillatorNetworkResponse(false);
      }


      return new DefibrillatorNetworkResponse(true, data.hjerte);
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Failed to get defibrillator");
      return new DefibrillatorNetworkResponse(false);
    }
  }

  private class DefibrillatorNetworkResponse
  {
    public DefibrillatorNetworkResponse(bool success, Defibrillator[]? defibrillators = null)
    {
      // Defibrillators is never null, so callers can read Length or return it without checks.
      Defibrillators = defibrillators ?? Array.Empty<Defibrillator>();
      Success = success;
    }

    public bool Success { get; }
    public Defibrillator[] Defibrillators { get; }
  }
}
