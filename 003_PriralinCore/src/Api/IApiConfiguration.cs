using System.Collections.Generic;

namespace Priralin.Core.Api;

/// <summary>
/// Server base URLs; each is an absolute URI ending in "/" and doubles as its HttpClient name, so
/// they must all differ.
/// </summary>
public interface IApiConfiguration
{
    string BaseUrl { get; }
    string BaseUrlV3 { get; }
    IReadOnlyCollection<string> ProxyServers { get; }
    string DefibrillatorProviderServerUrl { get; }
}
