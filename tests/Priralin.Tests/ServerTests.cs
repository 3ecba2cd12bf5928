/*
 * Calls the core's API service and repositories over HTTP against a locally started server and
 * reads the server's recorded state to check what arrived. Every test starts with proxy1 set to
 * fail. The checksum test restarts the server with another salt to show that a mismatched checksum
 * sends nothing. The repository test stops the server midway to show that reads fall back to the
 * cache.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices.Sensors;
using Priralin.Core.Api;
using Priralin.Core.Api.Data;
using Priralin.Core.Models;
using Priralin.Core.Repositories;
using Priralin.Server;
using Xunit;

namespace Priralin.Tests;

/// <summary>
/// The core's API calls and repositories against the server replacement, started on a free
/// loopback port.
/// </summary>
public class ServerTests : IAsyncLifetime
{
    private const string Phone = "+4791234567";
    private WebApplication _server = null!;
    private IServiceProvider _provider = null!;

    private ServerState State => _server.Services.GetRequiredService<ServerState>();
    private IApiService Api => _provider.GetRequiredService<IApiService>();

    /// <summary>
    /// proxy1 fails for every test in this class, which is what sends positions through proxy2.
    /// </summary>
    public Task InitializeAsync() => StartAsync("--Server:FailingProxies=proxy1");

    public async Task DisposeAsync() => await _server.DisposeAsync();

    private async Task StartAsync(params string[] settings)
    {
        // The settings follow the URL argument, so each test can add or override server
        // configuration.
        _server = ServerApp.Create(["--urls=http://127.0.0.1:0", .. settings]);
        await _server.StartAsync();
        // A new provider on each start, so the API service uses the current server's port.
        _provider = TestApplication.Start(_server.Urls.First());
    }

    [Fact]
    public async Task Phone_registration_and_consent_follow_what_the_app_sends()
    {
        var registered = await Api.RegisterPhoneAsync(Phone);
        Assert.True(registered.Result);
        // ConsentStatus is 0 before any consent and 1 once consent is registered.
        Assert.Equal(0, registered.ConsentStatus);

        var on = await Api.RegisterEmailSMSAsync(Phone, "ola@example.no");
        Assert.True(on.Success && on.MobileOn && on.EmailOn);
        Assert.Equal([Phone], State.Consents.Sms);
        Assert.Equal(1, (await Api.RegisterPhoneAsync(Phone)).ConsentStatus);

        var off = await Api.UnregisterEmailSMSAsync(Phone, "ola@example.no");
        Assert.True(off.Success && off.MobileOff && off.EmailOff);
        Assert.Empty(State.Consents.Sms);
        Assert.Empty(State.Consents.Email);
    }

    [Fact]
    public async Task Verification_code_is_sent_only_with_the_right_checksum()
    {
        Assert.True(await Api.SendVerificationCodeAsync(Phone, "Koden din er 1234"));
        Assert.Equal((Phone, "Koden din er 1234"), (State.Outbox.Single().To, State.Outbox.Single().Message));

        // The old server is disposed first; StartAsync then replaces both _server and _provider.
        await _server.DisposeAsync();
        await StartAsync("--Server:ChecksumSalt=another-salt");
        // The server now uses another salt, so the checksum no longer matches, the call returns
        // false and the outbox stays empty.
        Assert.False(await Api.SendVerificationCodeAsync(Phone, "Koden din er 1234"));
        Assert.Empty(State.Outbox);
    }

    [Fact]
    public async Task Position_goes_through_the_proxy_that_answers()
    {
        var location = new Location(59.913868, -10.752245) { Accuracy = 12.5 };

        // Four sends, each of which must succeed even though proxy1 fails.
        for (var i = 0; i < 4; i++)
        {
            Assert.True(await Api.SendPositionAsync(new PositionRequest(EmergencyType.Amk113, Phone, location)));
        }

        Assert.All(State.Positions, p =>
        {
            Assert.Equal(("proxy2", Phone, (int)EmergencyType.Amk113, 12.5), (p.Proxy, p.Phone, p.EmergencyType, p.Accuracy));
            // Compared to six decimal places, so rounding on the way through does not fail the
            // check.
            Assert.Equal(location.Latitude, p.Latitude, 6);
            Assert.Equal(location.Longitude, p.Longitude, 6);
        });
    }

    [Fact]
    public async Task Repositories_fetch_cache_and_answer_from_the_cache_when_the_server_is_gone()
    {
        var defibrillators = _provider.GetRequiredService<IDefibrillatorRepository>();
        var resources = _provider.GetRequiredService<IResourceRepository>();

        var items = await defibrillators.GetItemsAsync(true);
        var groups = (await resources.GetResourcesAsync("nb")).Groups;
        Assert.Equal(12, items.Length);
        Assert.NotEmpty(groups);
        Assert.Equal(items, await defibrillators.GetItemsFromCacheAsync());
        Assert.Equal(groups.Length, (await resources.GetResourcesFromCacheAsync("nb")).Groups.Length);

        // Once the server is stopped it can no longer answer, so results equal to the earlier ones
        // must come from the cache the first calls filled.
        await _server.StopAsync();
        Assert.Equal(items, await defibrillators.GetItemsAsync(true));
        Assert.Equal(groups.Length, (await resources.GetResourcesAsync("nb")).Groups.Length);
        // The cache is kept per language, and "en" was never fetched, so the result has empty
        // groups.
        Assert.Empty((await resources.GetResourcesFromCacheAsync("en")).Groups);
    }
}
