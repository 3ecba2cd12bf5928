using System;
using System.Collections.Generic;
using System.Linq;
using Priralin.Core.Api;
using Priralin.Core.Models;
using Priralin.Core.Services;
using ReactiveUI;

namespace Priralin.Core.ViewModels.Main.Registration;

/// <summary>
/// Holds the ordered registration pages and implements the controller that the pages call to move
/// between them. The page list is fixed in the constructor. MoveNext prepares the next page with
/// the arguments before showing it, MoveBack resets the previous page, and Finish hands the result
/// to the main view controller.
/// </summary>
public class RegistrationViewModel : BaseViewModel, IRegistrationPageController
{
    private readonly IMainViewController _mainViewController;

    public RegistrationViewModel(bool isRegister, IRegistrationPermissions permissions, IApiService apiService,
        ISmsVerificationCodeService smsVerificationCodeService,
        IMainViewController mainViewController)
    {
        _mainViewController = mainViewController;
        
        var pages = new List<BaseRegistrationViewModel>();
        // The permission page comes first and is added only when some permission is missing. The
        // phone and code pages are added only when isRegister is false.
        if (!permissions.PermissionsStatus().HaveAllPermission)
            pages.Add(new PermissionPageViewModel(permissions, this));

        if (!isRegister)
        {
            pages.Add(new PhonePageViewModel(apiService, smsVerificationCodeService, this));
            pages.Add(new VerificationCodePageViewModel(apiService, smsVerificationCodeService, this));
        }
        
        // First() throws if no page was added.
        CurrentPage = pages.First();
        Pages = pages.ToArray();
    }


    private BaseRegistrationViewModel _currentPage;

    public BaseRegistrationViewModel CurrentPage
    {
        get => _currentPage;
        private set
        {
            // Changing the page raises change events for both CurrentPage and the index derived
            // from it.
            if (_currentPage == value) return;
            _currentPage = value;
            this.RaisePropertyChanged(nameof(CurrentPage));
            this.RaisePropertyChanged(nameof(CurrentPageIndex));
        }
    }

    /// <summary>
    /// Index is -1 when no page is set.
    /// </summary>
    public int CurrentPageIndex => CurrentPage == null ? -1 : Array.IndexOf(Pages, CurrentPage);
    public BaseRegistrationViewModel[] Pages { get; }

    void IRegistrationPageController.MoveNext(object args)
    {
        // Leaving the permission page notifies the main controller even when it is the last page.
        if (CurrentPage is PermissionPageViewModel) _mainViewController.AllPermissionAccepted();

        // On the last page MoveNext does nothing more. For example, with only the permission page
        // the call just reports the permissions.
        if (CurrentPageIndex >= Pages.Length - 1) return;
        var nextPage = Pages[CurrentPageIndex + 1];
        // Prepare runs before the switch so the page is filled before it becomes current.
        nextPage.Prepare(args);

        CurrentPage = nextPage;
    }

    void IRegistrationPageController.MoveBack()
    {
        // At the first page MoveBack is a no-op.
        if (CurrentPageIndex == 0) return;

        var previousPage = Pages[CurrentPageIndex - 1];
        // The page being returned to is reset before it is shown again.
        previousPage.Reset();
        CurrentPage = previousPage;
    }

    void IRegistrationPageController.Finish(RegistrationData registrationData)
    {
        _mainViewController.FinishRegistration(registrationData);
    }
}
