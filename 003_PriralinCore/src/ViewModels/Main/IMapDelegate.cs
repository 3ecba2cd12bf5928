using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Core.ViewModels.Main;

/// <summary>
/// Implemented by the map view so <see cref="MapViewModel"/> can drive it.
/// </summary>
public interface IMapDelegate
{
    void OnCurrentUserLocation(Location location, bool moveCamera);

    /// <summary>
    /// Re-evaluates the open state of every defibrillator marker for the current time.
    /// </summary>
    void RefreshOpeningHours();
}
