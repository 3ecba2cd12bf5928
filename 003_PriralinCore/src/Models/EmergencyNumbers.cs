/*
 * Holds fire, health and police numbers, with Norway's as the reference defaults.
 */
namespace Priralin.Core.Models;

public record EmergencyNumbers(string FireNumber, string HealthNumber, string PoliceNumber)
{
    public static EmergencyNumbers Norway { get; } = new("110", "113", "112");

    #region Class methods

    public bool AreDefaultNumbers()
    {
        // Record value equality compares all three numbers, so a single differing number returns
        // false.
        return Norway.Equals(this);
    }

    #endregion
}
