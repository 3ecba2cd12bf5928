/*
 * Snapshot of the defibrillator list plus the time it was taken, stored in the cache and judged
 * for freshness by that time.
 */
using System;
using System.Text.Json.Serialization;
using Priralin.Core.Dto;

namespace Priralin.Core.Repositories;

public class DefibrillatorCacheItem
{
  /// <summary>
  /// One shared instance used as the cache-miss default, so a caller can detect a miss by reference
  /// comparison; its empty array means a miss yields zero items.
  /// </summary>
  public static DefibrillatorCacheItem Empty { get; } =
    new DefibrillatorCacheItem(DateTime.MinValue, Array.Empty<Defibrillator>());

  [JsonConstructor]
  public DefibrillatorCacheItem(DateTime createdAt, Defibrillator[] items)
  {
    CreatedAt = createdAt;
    Items = items;
  }

  public DateTime CreatedAt { get; }
  public Defibrillator[] Items { get; }
}
