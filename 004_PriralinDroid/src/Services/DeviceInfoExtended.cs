/*
 * Resolves the device id from the Android secure AndroidId setting and caches it after the first
 * successful read. When that setting is null, it falls back to the base class's stored preference.
 */
using Android.Content;
using Android.Provider;
using Priralin.Core.Services;
using Uri = Android.Net.Uri;

namespace Priralin.Droid.Services;

public class DeviceInfoExtended : DeviceInfoExtendedBase
{
    private readonly Context _context;
    private string _deviceId = "";

    public DeviceInfoExtended(Context context)
    {
        _context = context;
    }

    public override string DeviceId
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(_deviceId))
                return _deviceId;
            var androidId = Settings.Secure.GetString(_context.ContentResolver, Settings.Secure.AndroidId);
            // The fallback value is not cached, so each later read tries the secure setting again
            // until it returns a value.
            if (androidId is null)
                return GetDeviceIdPreference();
            _deviceId = androidId;
            return _deviceId;
        }
    }
}
