using System.Text.RegularExpressions;
using Priralin.Core.Models;

namespace Priralin.Core.Extensions;

public static class EmergencyNumbersExtensions
{
    /// <summary>
    /// Digits, optionally after a leading +, with spaces allowed between them.
    /// </summary>
    private static readonly Regex NumberRegex = new(@"^\+?\d[\d ]*$", RegexOptions.Compiled);

    /// <summary>
    /// True when all three numbers can be dialled.
    /// </summary>
    public static bool AreNumberValid(this EmergencyNumbers? numbers)
    {
        return numbers is not null &&
               IsValidNumber(numbers.FireNumber) &&
               IsValidNumber(numbers.HealthNumber) &&
               IsValidNumber(numbers.PoliceNumber);
    }

    /// <summary>
    /// Keeps each valid number and puts the Norwegian default in place of each invalid one.
    /// </summary>
    public static EmergencyNumbers FixEmergencyNumbers(this EmergencyNumbers? numbers)
    {
        var norway = EmergencyNumbers.Norway;
        if (numbers is null)
        {
            return norway;
        }

        return new EmergencyNumbers(
            IsValidNumber(numbers.FireNumber) ? numbers.FireNumber : norway.FireNumber,
            IsValidNumber(numbers.HealthNumber) ? numbers.HealthNumber : norway.HealthNumber,
            IsValidNumber(numbers.PoliceNumber) ? numbers.PoliceNumber : norway.PoliceNumber);
    }

    private static bool IsValidNumber(string? number)
    {
        return !string.IsNullOrWhiteSpace(number) && NumberRegex.IsMatch(number.Trim());
    }
}
