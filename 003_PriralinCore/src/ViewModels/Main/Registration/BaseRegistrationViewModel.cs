/*
 * Base for registration steps, holding the page controller they navigate with and offering empty
 * Prepare and Reset hooks for subclasses to override.
 */
namespace Priralin.Core.ViewModels.Main.Registration;

public abstract class BaseRegistrationViewModel : BaseViewModel {
    protected BaseRegistrationViewModel(IRegistrationPageController registrationPageController) {
        RegistrationPageController = registrationPageController;
    }

    protected IRegistrationPageController RegistrationPageController { get; }

    public virtual void Prepare(object args) { }

    public virtual void Reset() { }
}
