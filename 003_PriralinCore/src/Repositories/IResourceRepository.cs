/*
 * Help resources for a language code, read only from the cache or refreshed from the server.
 */
using System.Threading.Tasks;
using Priralin.Core.Dto;

namespace Priralin.Core.Repositories;

public interface IResourceRepository
{
  Task<Dto.Resources> GetResourcesFromCacheAsync(string languageCode);

  Task<Dto.Resources> GetResourcesAsync(string languageCode);
}
