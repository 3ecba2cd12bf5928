using Priralin.Core.Dto;
using Priralin.Core.Models;

namespace Priralin.Core.ViewModels.Main;

/// <summary>
/// What the map and the registration pages may ask of the main view model.
/// </summary>
public interface IMainViewController
{
    void FinishRegistration(RegistrationData registrationData);

    void AllPermissionAccepted();

    void OnDefibrillatorClicked(Defibrillator defibrillator);

    void ClearDefibrillator();
}
