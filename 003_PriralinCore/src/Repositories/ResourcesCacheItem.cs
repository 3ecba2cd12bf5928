/*
 * Cache entry pairing fetched resources with their fetch time. Empty is dated DateTime.MinValue
 * and has no groups; it stands for a missing entry.
 */
using System;
using System.Text.Json.Serialization;
using Priralin.Core.Dto;

namespace Priralin.Core.Repositories;

public class ResourcesCacheItem
{
  public static ResourcesCacheItem Empty { get; } =
    new ResourcesCacheItem(DateTime.MinValue, new Dto.Resources { Groups = Array.Empty<ResourceGroup>() });

  [JsonConstructor]
  public ResourcesCacheItem(DateTime createdAt, Dto.Resources resources)
  {
    CreatedAt = createdAt;
    Resources = resources;
  }

  public DateTime CreatedAt { get; }
  public Dto.Resources Resources { get; }
}
