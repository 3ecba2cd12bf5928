using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Gps;

/// <summary>
/// Position updates from the platform's location provider.
/// </summary>
public interface IGpsManager
{
    bool IsListening { get; }

    /// <summary>
    /// The last position the provider knows, or null.
    /// </summary>
    Task<Location?> GetLastReadingAsync();

    Task<bool> GetLocationAvailabilityAsync();

    IObservable<Location> WhenReading();

    IObservable<bool> WhenIsLocationAvailable();

    /// <summary>
    /// Starts position updates; ignored while already listening.
    /// </summary>
    Task StartListener(GpsRequest? request = null);

    Task StopListener();
}
