/*
 * Shows the registration page that asks for location access: a read-more and a give-access button
 * are bound to view model commands, and the view model's permission flag hides the location title
 * and description once access is granted. Views are found in SetupUserInterface, bindings are made
 * afterwards, and the flag flows through the HasLocationPermission setter into
 * HideLocationPermissions.
 */
using System.Reactive;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using Priralin.Core.Models;
using Priralin.Core.ViewModels.Main.Registration;
using ReactiveUI;

namespace Priralin.Droid.Activities.Main.Registration;

public class PermissionPageFragment : BaseTopMainFragment<PermissionPageViewModel> {
    private TextView? _positionTitleView;
    private TextView? _positionDescView;
    private Button? _readMoreButton;
    private Button? _giveAccessButton;

    /// <summary>
    /// Because this starts false and the setter skips equal values, a first bound value of false
    /// leaves the title and description as the layout inflated them; only a change to true alters
    /// them.
    /// </summary>
    private bool _hasLocationPermission;

    private bool HasLocationPermission {
        get => _hasLocationPermission;
        set {
            // Repeated values are ignored, so visibility is only set when permission actually
            // changes; SetupUserInterface resets the field, so a new view gets the bound value.
            if (_hasLocationPermission == value)
                return;
            
            _hasLocationPermission = value;
            
            HideLocationPermissions(value);
        }
    }

    protected override bool IsViewModelRegisterRequired => false;

    protected override int LayoutId => Resource.Layout.fragment_main_register_permission;
    
    protected override void SetupUserInterface(View view) {
        base.SetupUserInterface(view);
        _hasLocationPermission = false;

        _positionTitleView = view.FindViewById<TextView>(Resource.Id.position_title_view)!;
        _positionDescView = view.FindViewById<TextView>(Resource.Id.position_desc_view)!;
        _readMoreButton = view.FindViewById<Button>(Resource.Id.read_more_button)!;
        _giveAccessButton = view.FindViewById<Button>(Resource.Id.give_access_button)!;
    }
    
    protected override void SetupReactiveSubscriptions(PermissionPageViewModel viewModel, CompositeDisposable disp) {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // One-way: the page only reads the permission state, while asking for it goes through
        // RequestPermission.
        this.OneWayBind(viewModel, vm => vm.HasLocationPermission, v => v.HasLocationPermission)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.ReadMore, v => v._readMoreButton)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.RequestPermission, v => v._giveAccessButton)
            .DisposeWith(disp);
    }

    /// <summary>
    /// true collapses both texts with Gone; false makes them Visible again.
    /// </summary>
    private void HideLocationPermissions(bool havePermission) {
        var visibility = havePermission ? ViewStates.Gone : ViewStates.Visible;
        _positionTitleView!.Visibility = visibility;
        _positionDescView!.Visibility = visibility;
    }
}
