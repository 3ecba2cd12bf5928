using Priralin.Core.Dto;

namespace Priralin.Core.Repositories;

public interface IDefibrillatorRepository
{
    /// <summary>
    /// The cached defibrillators, whatever their age; empty when nothing is cached.
    /// </summary>
    Task<Defibrillator[]> GetItemsFromCacheAsync();

    /// <summary>
    /// The cached defibrillators when younger than an hour, otherwise fresh ones from the server;
    /// <paramref name="forceRefresh"/> always asks the server.
    /// </summary>
    Task<Defibrillator[]> GetItemsAsync(bool forceRefresh = false);
}
