using Priralin.Core.Models;
using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Core.Api.Data;

/// <summary>
/// The caller's position for the emergency centre.
/// </summary>
public record PositionRequest(EmergencyType EmergencyType, string Phone, Location Location);
