namespace Priralin.Core.ViewModels.Main;

public enum CurrentLocationInfoUIState
{
    /// <summary>A usable position is shown.</summary>
    None,

    /// <summary>Location services are off and no position is known.</summary>
    NoGps,

    /// <summary>No position has been received yet.</summary>
    NoLocation,

    /// <summary>The position is too inaccurate, or its accuracy is unknown.</summary>
    LocationAccuracy,
}
