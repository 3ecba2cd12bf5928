using System.Globalization;
using Priralin.Core.Api.Data;

namespace Priralin.Core.Api;

/// <summary>
/// Scrambles the position for the emergency proxies: each coordinate is written with six
/// invariant decimals and every digit d is replaced by 9-d (59.913868 becomes "40.086131"). The
/// result holds only digits, '-' and '.', so it is URL-safe; applying the same swap again restores
/// the number.
/// </summary>
public static class ApiEncoder
{
    public static (string lat, string lon) ScrambleNumber(PositionRequest positionRequest)
    {
        return (Scramble(positionRequest.Location.Latitude), Scramble(positionRequest.Location.Longitude));
    }

    private static string Scramble(double value)
    {
        var chars = value.ToString("F6", CultureInfo.InvariantCulture).ToCharArray();
        for (var i = 0; i < chars.Length; i++)
        {
            if (char.IsAsciiDigit(chars[i]))
            {
                chars[i] = (char)('9' - chars[i] + '0');
            }
        }

        return new string(chars);
    }
}
