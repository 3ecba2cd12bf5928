/*
 * Talks to the backend over HTTP GET. Each public method collects device, app and sometimes
 * location details and turns them into an encoded query string with BuildQuery. It sends the query
 * through a named client from the injected factory and reads the reply with ParseContentAsync,
 * which throws on non-success status codes and then returns either the trimmed raw text or
 * deserialized JSON. Verification and registration go to one configured base URL. Position reports
 * walk a shuffled list of proxy servers until one answers "ok". Request failures are logged and
 * rethrown, except inside the position loop, which logs them and moves on to the next server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Priralin.Core.Api.Data;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;

namespace Priralin.Core.Api;

public class ApiService : IApiService
{
    private readonly IHttpClientFactory _clientFactory;
    private readonly IApiConfiguration _apiConfiguration;
    private readonly ILogger<ApiService> _logger;
    private readonly IDeviceInfoExtended _deviceInfoExtended;
    /// <summary>
    /// A single SHA256 instance is reused by every CreateChecksum call on this service.
    /// </summary>
    private readonly SHA256 _sha256 = SHA256.Create();

    public ApiService(IHttpClientFactory clientFactory, IApiConfiguration apiConfiguration, IDeviceInfoExtended deviceInfoExtended,
        ILogger<ApiService> logger)
    {
        _clientFactory = clientFactory;
        _apiConfiguration = apiConfiguration;
        _deviceInfoExtended = deviceInfoExtended;
        _logger = logger;
    }

    public async Task<bool> SendVerificationCodeAsync(string phone, string code)
    {
        // A failed location lookup is only logged: lat and lon stay 0, and the request still goes
        // out with "0.00000" coordinates.
        Location? location = null;
        double lat = 0;
        double lon = 0;
        try
        {
            location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);
            if (location != null)
            {
                lat = location.Latitude;
                lon = location.Longitude;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to get location");
        }

        // N5 keeps five decimals, so 59.912345678 becomes "59.91235". The Replace turns any comma
        // the formatting produced into a dot.
        var latS = lat.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
        var lonS = lon.ToString("N5", CultureInfo.InvariantCulture).Replace(",", ".");
        var deviceId = _deviceInfoExtended.DeviceId;
        // The checksum covers exactly the strings placed in the query, concatenated in this order,
        // so the phone, code, coordinates and device id it hashes match the values that are sent.
        var clearData = phone + code + latS + lonS + deviceId;

        // skipEmptyValues is false, so an empty field is still sent as a bare "key=" pair.
        var query = BuildQuery("h113_v3_unlock.php", new Dictionary<string, string>
        {
            ["action"] = "unlock",
            ["deviceid"] = deviceId,
            ["phonenumber"] = phone,
            ["message"] = code,
            ["language"] = LocaleUtil.GetLanguage(),
            ["device"] = DeviceInfo.Model,
            ["manufacturer"] = DeviceInfo.Manufacturer,
            ["version"] = DeviceInfo.VersionString,
            ["platform"] = GetOSShort(),
            ["appversion"] = AppInfo.VersionString,
            ["latitude"] = latS,
            ["longitude"] = lonS,
            ["checksum"] = CreateChecksum(clearData)
        }, false);

        using (_logger.BeginScope("Send verification code"))
        {
            // Only this call uses the client named by BaseUrlV3; the registration calls use
            // BaseUrl.
            var http = _clientFactory.CreateClient(_apiConfiguration.BaseUrlV3);
            try
            {
                _logger.LogDebug("Requesting with url:{Query}", query);
                var response = await http.GetAsync(query).ConfigureAwait(false);
                var responseValue = await ParseContentAsync<string>(response).ConfigureAwait(false);
                
                // Success is judged only by the body containing "Message sent", so any other text
                // returns false. HTTP error codes throw in ParseContentAsync and are rethrown
                // below.
                return responseValue.Contains("Message sent");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to send verification code - {Phone}", phone);
                throw;
            }
        }
    }

    public Task<bool> SendPositionAsync(PositionRequest positionRequest)
    {
        // A missing accuracy counts as 0 and is rounded to whole metres, so 12.6 becomes 13.
        var message = $"Hjelp 113 Nøyaktighet {Math.Round(positionRequest.Location.Accuracy ?? 0)} m";
        // Each call gets a fresh random order of the proxy servers, and SendPositionInternalAsync
        // tries them in that order.
        var randomServers = MakeRandomOrderArray(_apiConfiguration.ProxyServers);
        return SendPositionInternalAsync(positionRequest, message, randomServers);
    }

    public async Task<RegisterPhoneResponse> RegisterPhoneAsync(string phone)
    {
        using (_logger.BeginScope("Register phone"))
        {
            Location? location = null;
            double lat = 0;
            double lon = 0;
            try
            {
                location = await Geolocation.GetLastKnownLocationAsync().ConfigureAwait(false);
                if (location != null)
                {
                    lat = location.Latitude;
                    lon = location.Longitude;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to get location");
            }

            // Registration sends coarser coordinates than verification, with one decimal, so
            // 10.7522 becomes "10.8".
            var latS = lat.ToString("N1", CultureInfo.InvariantCulture).Replace(",", ".");
            var lonS = lon.ToString("N1", CultureInfo.InvariantCulture).Replace(",", ".");

            var query = BuildQuery("h113_registertelefon.php", new Dictionary<string, string>
            {
                ["action"] = "reg",
                ["phonenumber"] = phone,
                ["language"] = LocaleUtil.GetLanguage(),
                ["device"] = DeviceInfo.Model,
                ["manufacturer"] = DeviceInfo.Manufacturer,
                ["version"] = DeviceInfo.VersionString,
                ["platform"] = DeviceInfo.Platform.ToString().Substring(0, 1),
                ["appversion"] = AppInfo.VersionString,
                ["latitude"] = latS,
                ["longitude"] = lonS
            });

            try
            {
                var http = _clientFactory.CreateClient(_apiConfiguration.BaseUrl);
                _logger.LogDebug("Request with url:{Url}", query);
                var response = await http.GetAsync(query).ConfigureAwait(false);
                return await ParseContentAsync<RegisterPhoneResponse>(response).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to register with {Phone}", phone);
                throw;
            }
        }
    }

    /// <summary>
    /// Registers phone and email together in a single request.
    /// </summary>
    public Task<RegisterEmailSMSResponse> RegisterEmailSMSAsync(string phone, string email)
        => RegisterEmailSMSInternalAsync(true, phone, email);

    public async Task<RegisterEmailSMSResponse> UnregisterEmailSMSAsync(string? phone, string? email)
    {
        // When both values are given, each channel is unregistered in its own request. Success
        // needs both requests to succeed, and Result mirrors the email request.
        if (!string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(email))
        {
            var phoneResult = await RegisterEmailSMSInternalAsync(false, phone, null).ConfigureAwait(false);
            var emailResult = await RegisterEmailSMSInternalAsync(false, null, email).ConfigureAwait(false);
            return new RegisterEmailSMSResponse
            {
                Success = phoneResult.Success && emailResult.Success,
                Result = emailResult.Result,
                MobileOff = phoneResult.Result,
                EmailOff = emailResult.Result,
                ErrorMessage = phoneResult.ErrorMessage ?? emailResult.ErrorMessage
            };
        }
        else
        {
            // With only one value, or none, a single request is made. The Off flag for the channel
            // that was passed is copied from Result, and MobileOff is the one set when email is
            // empty.
            var result = await RegisterEmailSMSInternalAsync(false, phone, email).ConfigureAwait(false);
            if (string.IsNullOrEmpty(email))
            {
                // The record with-expression returns a modified copy and leaves result itself
                // unchanged.
                return result with { MobileOff = result.Result };
            }
            else
            {
                return result with { EmailOff = result.Result };
            }
        }
    }

    private async Task<RegisterEmailSMSResponse> RegisterEmailSMSInternalAsync(bool isRegister, string? phone, string? email)
    {
        var query = BuildQuery("h113_register.php", new Dictionary<string, string>
        {
            ["action"] = isRegister ? "reg" : "avreg",
            ["os"] = BaseApplication.HaveAppGallery ? "h" : GetOSShort(),
            ["mobil"] = phone,
            ["epost"] = email
        });

        var actionName = isRegister ? "Registering" : "Unregister";
        using (_logger.BeginScope(actionName))
        {
            var http = _clientFactory.CreateClient(_apiConfiguration.BaseUrl);
            try
            {
                _logger.LogDebug("Requesting with url:{Query}", query);
                var response = await http.GetAsync(query).ConfigureAwait(false);
                return await ParseContentAsync<RegisterEmailSMSResponse>(response).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to {ActionName} - {Phone},{Email}", actionName ,phone, email);
                throw;
            }
        }
    }

    private async Task<bool> SendPositionInternalAsync(PositionRequest positionRequest, string message, IReadOnlyList<string> servers)
    {
        // tries indexes the server list and counts attempts. counter is sent as teller and always
        // equals tries + 1, so the first server gets teller=1 and the second gets teller=2.
        var tries = 0;
        var counter = 1;
        var query = CreatePositionRequestQuery(positionRequest, message);
        
        using (_logger.BeginScope("Send position"))
        { 
            while (tries < servers.Count)
            {
                try
                {
                    _logger.LogDebug("Creating client with url:{Url}", servers[tries]);
                    var http = _clientFactory.CreateClient(servers[tries]);
                
                    _logger.LogDebug("Calls TORDAVAN proxy with query:{Query}", query);
                    // teller is appended to the already built query, so it comes last and is not
                    // encoded.
                    var response = await http.GetAsync(query + $"&teller={counter}").ConfigureAwait(false);
                    var responseValue = await ParseContentAsync<string>(response, "Response from TORDAVAN proxy:").ConfigureAwait(false);
                    // Only a body equal to "ok", ignoring case, counts as delivered. Any other
                    // reply, or an exception, moves on to the next server.
                    if (responseValue?.Equals("ok", StringComparison.OrdinalIgnoreCase) ?? false)
                    {
                        return true;
                    }

                    _logger.LogDebug("Retrying again with new server");
                    tries++;
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Failed sending position to TORDAVAN proxy. Current try - {Tries}", tries);
                    tries++;
                }

                counter++;
            }
        }

        // Reached after every server has failed, or at once when the server list is empty.
        return false;
    }

    private async Task<T> ParseContentAsync<T>(HttpResponseMessage responseMessage, string? customMessage = null)
    {
        // A non-2xx status throws here, before the body is read, and each caller logs and rethrows
        // it.
        responseMessage.EnsureSuccessStatusCode();
        var json = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Trims spaces, tabs and newlines from both ends, but not carriage returns.
        json = json?.Trim(' ', '\t', '\n') ?? string.Empty;
        if (!string.IsNullOrEmpty(customMessage))
        {
            _logger.LogDebug("{CustomMessage}\n{Json}", customMessage, json);
        }
        else
        {
            _logger.LogDebug("Content:{Json}", json);
        }

        // String callers get the trimmed text as is, so plain-text replies such as "ok" never
        // reach the JSON parser.
        if (typeof(T) == typeof(string))
        {
            return (T)(object)json;
        }

        return JsonConvert.DeserializeObject<T>(json);
    }

    private string CreatePositionRequestQuery(PositionRequest positionRequest, string message)
    {
        // The coordinates come from ApiEncoder.ScrambleNumber instead of the raw location values.
        var (lat, lon) = ApiEncoder.ScrambleNumber(positionRequest);
        var accuracy = positionRequest.Location.Accuracy.GetValueOrDefault().ToString(CultureInfo.InvariantCulture);
        // The emergency type is formatted as its numeric value with two digits, so 3 becomes "03".
        var emergencyTypeStr = ((int)positionRequest.EmergencyType).ToString("00");
        
        // "coordinate" is passed in ignoreFields, so its value goes out unencoded and the comma
        // between lat and lon stays literal instead of becoming %2C.
        return BuildQuery("sendNRDB.php", new Dictionary<string, string>
        {
            ["op"] = "sendPosition",
            ["phonenumber"] = positionRequest.Phone,
            ["coordinate"] = lat + "," + lon,
            ["emergencyType"] = emergencyTypeStr,
            ["accuracy"] = accuracy,
            ["message"] = message,
            ["os"] = GetOSShort(),
            ["versjon"] = AppInfo.VersionString
        }, false, "coordinate");
    }

    /// <summary>
    /// Builds "endpoint?k1=v1&amp;k2=v2" in the dictionary's enumeration order, encoding each key
    /// and value with Encode. Values of keys listed in ignoreFields are written raw. An empty
    /// dictionary returns the bare endpoint, and if every value is skipped the result ends with a
    /// lone "?".
    /// </summary>
    private static string BuildQuery(string endPoint, Dictionary<string, string> data, bool skipEmptyValues = true, params string[] ignoreFields)
    {
        var sb = new StringBuilder(endPoint);
        if (data.Count == 0)
        {
            return sb.ToString();
        }

        sb.Append("?");
        // len marks the position just after "?", so "&" is added only once a pair has been
        // written, even when the leading entries were skipped.
        var len = sb.Length;
        var ignore = new HashSet<string>(ignoreFields);
        foreach (var (key, value) in data)
        {
            if(skipEmptyValues && string.IsNullOrEmpty(value))
            {
                continue;
            }

            if (sb.Length > len)
            {
                sb.Append("&");
            }
                
            sb.Append(Encode(key));
            sb.Append('=');
            sb.Append(ignore.Contains(key) ? value : Encode(value));
        }
        
        return sb.ToString();
    }
    
    /// <summary>
    /// Hashes the UTF-8 bytes of the value with a fixed suffix appended and returns the 32-byte
    /// digest as 64 lowercase hex characters.
    /// </summary>
    private string CreateChecksum(string value)
    {
        var sb = new StringBuilder();
        var hash = _sha256.ComputeHash(Encoding.UTF8.GetBytes(value + "CHECKSUM_SALT_PLACEHOLDER"));
        foreach (var b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the full platform name; any platform other than Android or iOS throws
    /// NotSupportedException.
    /// </summary>
    private static string GetOS()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return "Android";
        }
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return "iOS";
        }
        
        throw new NotSupportedException($"Platform {DeviceInfo.Platform} not supported.");
    }

    /// <summary>
    /// Returns "a" or "i". Any other platform throws, so a caller that uses this fails before it
    /// sends anything.
    /// </summary>
    private static string GetOSShort()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            return "a";
        }
        
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return "i";
        }
        
        throw new NotSupportedException($"Platform {DeviceInfo.Platform} not supported.");
    }

    /// <summary>
    /// Builds a random permutation: it picks a random remaining entry, moves it to the result and
    /// removes it from the list. Each input appears exactly once, and an empty input gives an empty
    /// array.
    /// </summary>
    private static string[] MakeRandomOrderArray(IReadOnlyCollection<string> input)
    {
        var list = new List<string>(input);
        var result = new string[input.Count];
        var random = new Random();
        var i = 0;
      
        while (list.Count > 0)
        {                
            var index = random.Next(list.Count);
            result[i++] = list[index];
            list.RemoveAt(index);
        }

        return result;
    }
    
    /// <summary>
    /// Percent-encodes with Uri.EscapeDataString and turns encoded spaces into "+", so "Hjelp 113"
    /// becomes "Hjelp+113". Null or empty input gives an empty string.
    /// </summary>
    private static string Encode(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return string.Empty;
        }
        var escaped = Uri.EscapeDataString(data);
        return escaped.Replace("%20", "+");
    }
}
