namespace Priralin.Core.Dto;

/// <summary>
/// One defibrillator site from the provider's feed. Equal when every value, including each day of
/// <see cref="OpeningHours"/>, is equal.
/// </summary>
public record Defibrillator
{
    public string SiteName { get; init; } = "";
    public double SiteLatitude { get; init; }
    public double SiteLongitude { get; init; }
    public int SiteFloorNumber { get; init; }
    public string? SiteDescription { get; init; }
    public bool IsActive { get; init; } = true;
    public bool AlwaysOpen { get; init; }

    /// <summary>
    /// Seven entries, Monday to Sunday, each "HH:mm-HH:mm"; null or "" means closed that day. The
    /// whole array null means the hours are unknown.
    /// </summary>
    public string[]? OpeningHours { get; init; }

    public virtual bool Equals(Defibrillator? other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return other is not null &&
               EqualityContract == other.EqualityContract &&
               SiteName == other.SiteName &&
               SiteLatitude.Equals(other.SiteLatitude) &&
               SiteLongitude.Equals(other.SiteLongitude) &&
               SiteFloorNumber == other.SiteFloorNumber &&
               SiteDescription == other.SiteDescription &&
               IsActive == other.IsActive &&
               AlwaysOpen == other.AlwaysOpen &&
               (ReferenceEquals(OpeningHours, other.OpeningHours) ||
                (OpeningHours is not null && other.OpeningHours is not null && OpeningHours.SequenceEqual(other.OpeningHours)));
    }

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(SiteName);
        hash.Add(SiteLatitude);
        hash.Add(SiteLongitude);
        hash.Add(SiteFloorNumber);
        hash.Add(SiteDescription);
        hash.Add(IsActive);
        hash.Add(AlwaysOpen);
        foreach (var day in OpeningHours ?? Array.Empty<string>())
        {
            hash.Add(day);
        }

        return hash.ToHashCode();
    }
}
