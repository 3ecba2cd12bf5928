using Microsoft.Maui.Devices.Sensors;

namespace Priralin.Core.Extensions;

public static class LocationExtensions
{
    /// <summary>
    /// Same position and accuracy; two nulls are equal. The time of the fix is not compared, so a
    /// repeated fix of an unchanged position counts as equal.
    /// </summary>
    public static bool AreEqual(this Location? location, Location? other)
    {
        if (ReferenceEquals(location, other))
        {
            return true;
        }

        if (location is null || other is null)
        {
            return false;
        }

        return location.Latitude.Equals(other.Latitude) &&
               location.Longitude.Equals(other.Longitude) &&
               Nullable.Equals(location.Accuracy, other.Accuracy);
    }
}
