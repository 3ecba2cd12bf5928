/*
 * Builds the position request for an emergency report from the stored phone number and a fresh
 * location fix. It returns null instead when location-when-in-use permission is not granted or no
 * phone number is stored.
 */
using System;
using System.Threading.Tasks;
using Priralin.Core.Api.Data;
using Priralin.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Core.Api;

public class RequestFactory : IRequestFactory
{
    private readonly AppState _appState;
    private readonly ILogger<RequestFactory> _logger;

    public RequestFactory(AppState appState, ILogger<RequestFactory> logger)
    {
        _appState = appState;
        _logger = logger;
    }
    
    public async Task<PositionRequest?> CreatePositionRequestAsync(EmergencyType emergencyType)
    {
        var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().ConfigureAwait(false);
        // Permission is only checked here, never requested. The same warning is also logged when
        // the phone number is missing.
        if (permissionStatus != PermissionStatus.Granted || string.IsNullOrEmpty(_appState.Phone))
        {
            _logger.LogWarning("Permissions for location is denied");
            return null;
        }
            
        // Asks for a current fix, unlike the last-known location that ApiService uses.
        var location = await Geolocation.GetLocationAsync().ConfigureAwait(false);
        return new PositionRequest(emergencyType, _appState.Phone, location);
    }
}
