/*
 * Localized direction and unit words. CoordinateService uses a direction's first letter as the
 * hemisphere.
 */
namespace Priralin.Core.Services;

public interface ICoordinateServiceLocalization
{
    string North { get; }
    string South { get; }
    string East { get; }
    string West { get; }
    string Degrees { get; }
    string Minutes { get; }
    string Seconds { get; }
}
