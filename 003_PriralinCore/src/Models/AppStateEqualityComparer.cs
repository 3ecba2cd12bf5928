/*
 * Compares two AppState values one property at a time and hashes the same nine properties, so any
 * two states it calls equal also get equal hash codes. EmergencyNumbers is compared through its
 * own equality, so that class decides when two sets of numbers match.
 */
namespace Priralin.Core.Models;

/// <summary>
/// Compares every persisted <see cref="AppState"/> value.
/// </summary>
public class AppStateEqualityComparer : IEqualityComparer<AppState?>
{
    public static AppStateEqualityComparer Instance { get; } = new();

    public bool Equals(AppState? x, AppState? y)
    {
        // Covers the same instance and two nulls, which both count as equal.
        if (ReferenceEquals(x, y))
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        return x.Phone == y.Phone &&
               x.ShowInfo == y.ShowInfo &&
               Equals(x.EmergencyNumbers, y.EmergencyNumbers) &&
               x.ConsentSMS == y.ConsentSMS &&
               x.ConsentEmail == y.ConsentEmail &&
               x.Email == y.Email &&
               x.ConsentAgreed == y.ConsentAgreed &&
               x.CoordinateFormat == y.CoordinateFormat &&
               x.MapType == y.MapType;
    }

    public int GetHashCode(AppState? obj)
    {
        if (obj is null)
        {
            return 0;
        }

        // Adds the values in the same set that Equals compares. Two states that differ only in a
        // property left out of one method would break this pairing.
        var hash = new HashCode();
        hash.Add(obj.Phone);
        hash.Add(obj.ShowInfo);
        hash.Add(obj.EmergencyNumbers);
        hash.Add(obj.ConsentSMS);
        hash.Add(obj.ConsentEmail);
        hash.Add(obj.Email);
        hash.Add(obj.ConsentAgreed);
        hash.Add(obj.CoordinateFormat);
        hash.Add(obj.MapType);
        return hash.ToHashCode();
    }
}
