namespace Priralin.Core.ViewModels.Main;

/// <summary>
/// Which main screen is shown: the registration pages until the user is registered and has
/// granted location, then the map.
/// </summary>
public enum MainUIState
{
    Registration,
    Map,
}
