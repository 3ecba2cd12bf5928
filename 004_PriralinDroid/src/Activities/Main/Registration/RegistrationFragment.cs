using System;
using System.Reactive.Disposables;
using Android.Views;
using AndroidX.Fragment.App;
using Priralin.Core.ViewModels.Main.Registration;
using ReactiveUI;

namespace Priralin.Droid.Activities.Main.Registration;

/// <summary>
/// Top panel of the onboarding: shows the page fragment of the view model's current page.
/// </summary>
public class RegistrationFragment : BaseTopMainFragment<RegistrationViewModel> {
    /// <summary>
    /// The view model comes from MainViewModel, never from the container.
    /// </summary>
    protected override bool IsViewModelRegisterRequired => false;

    protected override int LayoutId => Resource.Layout.fragment_main_registration;

    protected override void SetupReactiveSubscriptions(RegistrationViewModel viewModel, CompositeDisposable disp) {
        base.SetupReactiveSubscriptions(viewModel, disp);

        viewModel.WhenAnyValue(vm => vm.CurrentPage)
            .Subscribe(ShowPage)
            .DisposeWith(disp);
    }

    private void ShowPage(BaseRegistrationViewModel page) {
        // A page fragment restored with the activity keeps its view model, so it stays.
        if (ChildFragmentManager.FindFragmentById(Resource.Id.registration_page_container) is IViewFor shown
            && shown.ViewModel == page)
            return;

        ChildFragmentManager.BeginTransaction()
            .Replace(Resource.Id.registration_page_container, CreatePage(page))
            .Commit();
    }

    private static Fragment CreatePage(BaseRegistrationViewModel page) => page switch {
        PermissionPageViewModel vm => new PermissionPageFragment { ViewModel = vm },
        PhonePageViewModel vm => new PhonePageFragment { ViewModel = vm },
        VerificationCodePageViewModel vm => new VerificationCodePageFragment { ViewModel = vm },
        _ => throw new ArgumentOutOfRangeException(nameof(page), page, null)
    };
}
