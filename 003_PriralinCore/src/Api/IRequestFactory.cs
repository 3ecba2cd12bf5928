using Priralin.Core.Api.Data;
using Priralin.Core.Models;

namespace Priralin.Core.Api;

public interface IRequestFactory
{
    /// <summary>
    /// A request with the stored phone and a fresh position; null without location permission or
    /// phone.
    /// </summary>
    Task<PositionRequest?> CreatePositionRequestAsync(EmergencyType emergencyType);
}
