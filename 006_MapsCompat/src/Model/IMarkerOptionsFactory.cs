namespace MapsCompat.Model;

/// <summary>
/// Makes the provider's marker options behind each new MarkerOptions.
/// </summary>
public interface IMarkerOptionsFactory
{
    IMarkerOptions Create();
}
