using System;
using System.Collections.Generic;

namespace Priralin.Core.Api;

/// <summary>
/// Derives every server URL from one root: the PRIRALIN_SERVER_URL environment variable, or the
/// local stand-in server (stubs/Server) at http://localhost:5113/ when it is unset.
/// </summary>
public class ApiConfiguration : IApiConfiguration
{
    public const string ServerUrlVariable = "PRIRALIN_SERVER_URL";
    public const string DefaultServerUrl = "http://localhost:5113/";

    public ApiConfiguration()
    {
        var root = Root;
        BaseUrl = root + "api/";
        BaseUrlV3 = root + "api/v3/";
        ProxyServers = new[] { root + "proxy1/", root + "proxy2/" };
        DefibrillatorProviderServerUrl = root + "data/";
    }

    /// <summary>The server root, ending in '/'; read from the environment on each call.</summary>
    public static string Root
    {
        get
        {
            var serverUrl = Environment.GetEnvironmentVariable(ServerUrlVariable);
            return string.IsNullOrWhiteSpace(serverUrl) ? DefaultServerUrl : serverUrl.TrimEnd('/') + "/";
        }
    }

    public string BaseUrl { get; }
    public string BaseUrlV3 { get; }
    public IReadOnlyCollection<string> ProxyServers { get; }
    public string DefibrillatorProviderServerUrl { get; }
}
