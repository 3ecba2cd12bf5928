using Priralin.Core.Models;

namespace Priralin.Core.ViewModels.Main.Registration;

/// <summary>
/// Moves between the registration pages.
/// </summary>
public interface IRegistrationPageController
{
    BaseRegistrationViewModel CurrentPage { get; }

    /// <summary>
    /// Shows the next page, handing <paramref name="args"/> to its Prepare.
    /// </summary>
    void MoveNext(object? args = null);

    void MoveBack();

    void Finish(RegistrationData registrationData);
}
