using Priralin.Core.Api.Data;

namespace Priralin.Core.Api;

public interface IApiService
{
    /// <summary>
    /// Asks the server to text <paramref name="code"/> (the whole SMS text) to the phone; true when
    /// the server says it was sent.
    /// </summary>
    Task<bool> SendVerificationCodeAsync(string phone, string code);

    /// <summary>
    /// Sends the caller's position to the emergency proxies; false when none accepted it.
    /// </summary>
    Task<bool> SendPositionAsync(PositionRequest positionRequest);

    Task<RegisterPhoneResponse> RegisterPhoneAsync(string phone);

    Task<RegisterEmailSMSResponse> RegisterEmailSMSAsync(string phone, string email);

    Task<RegisterEmailSMSResponse> UnregisterEmailSMSAsync(string? phone, string? email);
}
