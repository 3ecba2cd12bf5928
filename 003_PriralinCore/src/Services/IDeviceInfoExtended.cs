using Microsoft.Maui.Devices;

namespace Priralin.Core.Services;

/// <summary>
/// Device information plus a stable id for this installation.
/// </summary>
public interface IDeviceInfoExtended : IDeviceInfo
{
    string DeviceId { get; }
}
