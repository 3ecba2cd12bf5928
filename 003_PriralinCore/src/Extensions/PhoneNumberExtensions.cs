namespace Priralin.Core.Extensions;

public static class PhoneNumberExtensions
{
    private static readonly string[] EmergencyNumbers = { "110", "112", "113" };

    /// <summary>
    /// True for the Norwegian emergency numbers 110, 112 and 113, whose centres receive the
    /// caller's position; spaces are ignored.
    /// </summary>
    public static bool IsEmergencyCall(this string? number)
    {
        if (string.IsNullOrWhiteSpace(number))
        {
            return false;
        }

        var digits = string.Concat(number.Where(c => !char.IsWhiteSpace(c)));
        return EmergencyNumbers.Contains(digits);
    }
}
