namespace Priralin.Core.Dto;

/// <summary>
/// Marker state of a defibrillator. Closed is 0 so that ordering puts closed sites first.
/// </summary>
public enum OpenStatus
{
    /// <summary>Not active, or closed at this time.</summary>
    Closed = 0,

    /// <summary>Always open, or open at this time.</summary>
    Open = 1,

    /// <summary>Has opening hours that are not known.</summary>
    Schedule = 2,
}
