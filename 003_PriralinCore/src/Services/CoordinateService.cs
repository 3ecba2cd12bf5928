using System.Globalization;
using Priralin.Core.Models;

namespace Priralin.Core.Services;

/// <summary>
/// Turns a WGS84 position into display strings for a <see cref="CoordinateFormat"/>. Numbers use
/// the invariant culture (decimal point); the hemisphere is the first letter of the localized
/// direction, or the whole word in <see cref="CoordinateFormat.Words"/>.
/// </summary>
public class CoordinateService
{
    private readonly ICoordinateServiceLocalization _localization;

    public CoordinateService(ICoordinateServiceLocalization localization)
    {
        _localization = localization;
    }

    public FormattedCoordinateDescription GetFormattedCoordinateDescription(CoordinateFormat format, double latitude, double longitude)
    {
        var latitudeHemisphere = latitude >= 0 ? _localization.North : _localization.South;
        var longitudeHemisphere = longitude >= 0 ? _localization.East : _localization.West;

        return new FormattedCoordinateDescription(
            format,
            Format(format, Math.Abs(latitude), latitudeHemisphere),
            Format(format, Math.Abs(longitude), longitudeHemisphere),
            latitude,
            longitude);
    }

    private string Format(CoordinateFormat format, double degrees, string hemisphere)
    {
        var letter = string.IsNullOrEmpty(hemisphere) ? "" : hemisphere.Substring(0, 1).ToUpperInvariant();
        switch (format)
        {
            case CoordinateFormat.DD:
                return string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00000}°", letter, degrees);

            case CoordinateFormat.DMS:
            {
                // Rounded to tenths of a second first, so 59.99999° gives 60° 00' 00.0", not 59° 59' 60.0".
                var tenths = (long)Math.Round(degrees * 36000, MidpointRounding.AwayFromZero);
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}° {2:00}' {3:00.0}\"",
                    letter, tenths / 36000, tenths % 36000 / 600, tenths % 600 / 10.0);
            }

            case CoordinateFormat.Words:
            {
                var seconds = (long)Math.Round(degrees * 3600, MidpointRounding.AwayFromZero);
                return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6}",
                    seconds / 3600, _localization.Degrees,
                    seconds % 3600 / 60, _localization.Minutes,
                    seconds % 60, _localization.Seconds,
                    hemisphere);
            }

            default:
            {
                // DDM, also used for unknown stored values.
                var thousandths = (long)Math.Round(degrees * 60000, MidpointRounding.AwayFromZero);
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}° {2:00.000}'",
                    letter, thousandths / 60000, thousandths % 60000 / 1000.0);
            }
        }
    }
}
