/*
 * Draws the button overlay above the main screen: three one-touch emergency call buttons, an
 * other-resources button, a map layer toggle and a my-location button, with visibility driven by
 * the main view model's UI state and location permission. Colours are resolved in OnCreate, views
 * are found in SetupUserInterface, and SetupReactiveSubscriptions binds commands and location
 * flags, so the null-forgiving view fields are only valid after SetupUserInterface. The
 * my-location button has two click behaviours held in one SerialDisposable: with location enabled
 * it runs the map's AutoFollow command, otherwise a click checks location settings and may open
 * the system resolution dialog.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.OS;
using Android.Util;
using Android.Views;
using Google.Android.Material.FloatingActionButton;
using Priralin.Core.Models;
using Priralin.Core.ViewModels.Main;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;
using ViewExtensions = Tormelia.Droid.Extended.Extensions.ViewExtensions;

namespace Priralin.Droid.Activities.Main;

public class OverlayFragment : BaseMainFragment<MainViewModel>, IMainFragment {
    /// <summary>
    /// Holds whichever my-location click handler is current; assigning a new one disposes the old,
    /// so the button never runs AutoFollow and the settings check at once.
    /// </summary>
    private readonly SerialDisposable _locationDisposable = new();

    private ExtendedFloatingActionButton? _medicalCenterView;
    private FloatingActionButton? _mapLayerView;
    private FloatingActionButton? _myLocationView;
    /// <summary>
    /// Tints for the my-location icon, set once in OnCreate.
    /// </summary>
    private ColorStateList? _followOnColor;
    private ColorStateList? _followOffColor;
    private ColorStateList? _noLocationColor;
    private View? _emergencyContainer;

    private FloatingActionButton? _fireView;
    private FloatingActionButton? _healthView;
    private FloatingActionButton? _policeView;

    /// <summary>
    /// Both start true, so before any binding the button is treated as location enabled and
    /// following; the setters react only to later changes.
    /// </summary>
    private bool _isLocationEnabled = true;
    private bool _autoFollowGps = true;
    private MainUIState _uiState;

    /// <summary>
    /// Repeated values are ignored, and a value set before the view exists is applied later by
    /// SetupUserInterface.
    /// </summary>
    private MainUIState UIState {
        get => _uiState;
        set {
            if (_uiState == value)
                return;
        
            _uiState = value;

            // Only update the Ui state if the view is already created
            if (View != null) {
                UpdateUIStateInternal(value);
            }
        }
    }
    /// <summary>
    /// Before SetupUserInterface has found the button, only the field changes and
    /// SetupReactiveSubscriptions later tints and subscribes from it; afterwards a change from
    /// false to true, for example, re-tints and replaces the settings-check click with AutoFollow.
    /// </summary>
    private bool IsLocationEnabled {
        get => _isLocationEnabled;
        set {
            if (_isLocationEnabled == value)
                return;
        
            _isLocationEnabled = value;
        
            if (_myLocationView == null) {
                return;
            }
        
            UpdateMyPositionView();
        
            if (value) {
                SubscribeToAutoFollow();
            } else {
                SubscribeLocationPermission();
            }
        }
    }

    /// <summary>
    /// Changes here only re-tint the icon; unlike IsLocationEnabled they never swap the click
    /// handler.
    /// </summary>
    private bool AutoFollowGps {
        get => _autoFollowGps;
        set {
            if (_autoFollowGps == value)
                return;
        
            _autoFollowGps = value;

            if (_myLocationView == null) {
                return;
            }
        
            UpdateMyPositionView();
        }
    }
    /// <summary>
    /// Goes through the UIState setter, so a state passed in before the view exists is kept and
    /// applied once SetupUserInterface runs.
    /// </summary>
    public void UpdateUIState(MainUIState uiState, MainViewModel mainViewModel) {
        UIState = uiState;
    }

    public override void OnCreate(Bundle? savedInstanceState) {
        base.OnCreate(savedInstanceState);

        // Context is non-null here because OnCreate runs after the fragment is attached.
        var blue = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context!, Resource.Color.blue_500));
        var black = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context!, Resource.Color.black1_500));
        var gray = new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context!, Resource.Color.gray_500));

        _followOnColor = ColorStateList.ValueOf(blue);
        _followOffColor = ColorStateList.ValueOf(black);
        _noLocationColor = ColorStateList.ValueOf(gray);
    }

    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState) {
        // attachToRoot is false because the fragment manager adds the returned view to the
        // container itself.
        return inflater!.Inflate(Resource.Layout.fragment_main_overlay, container, false)!;
    }

    /// <summary>
    /// Reuses the view model already assigned instead of building a new one.
    /// </summary>
    protected override MainViewModel CreateViewModel() {
        return ViewModel!;
    }
    
    protected override void SetupUserInterface(View view) {
        base.SetupUserInterface(view);

        _medicalCenterView = view.FindViewById<ExtendedFloatingActionButton>(Resource.Id.medical_center_view);
        _mapLayerView = view.FindViewById<FloatingActionButton>(Resource.Id.mapLayerView);
        _myLocationView = view.FindViewById<FloatingActionButton>(Resource.Id.myLocationView);
        _emergencyContainer = view.FindViewById(Resource.Id.emergency_contents_container);
        _fireView = view.FindViewById<FloatingActionButton>(Resource.Id.fire_view);
        _healthView = view.FindViewById<FloatingActionButton>(Resource.Id.health_view);
        _policeView = view.FindViewById<FloatingActionButton>(Resource.Id.police_view);

        // Applies any state that arrived through UpdateUIState before the view existed.
        UpdateUIStateInternal(UIState);
    }

    protected override void SetupReactiveSubscriptions(MainViewModel viewModel, CompositeDisposable disp) {
        base.SetupReactiveSubscriptions(viewModel, disp);
        
        // Map controls show only with location permission and on the map. This can
        // override the visibility set by UpdateUIStateInternal, whichever runs last.
        viewModel.WhenAnyValue(
                vm => vm.HaveLocationPermission,
                vm => vm.UIState,
                (haveLocation,  uiState) => haveLocation && (uiState is MainUIState.Map)
            )
            .Subscribe(ShowMapsUI)
            .DisposeWith(disp);

        // Other resources
        this.BindCommand(viewModel, vm => vm.OtherResources, v => v._medicalCenterView)
            .DisposeWith(disp);

        // Region: One Touch Buttons
        this.BindCommand(viewModel, vm => vm.PlaceCall, v => v._fireView, Observable.Return(EmergencyType.Fire110))
            .DisposeWith(disp);
        // As with the fire button, each call button feeds the shared PlaceCall command a fixed
        // EmergencyType through Observable.Return, so the command does not need to know which
        // button was pressed.
        this.BindCommand(viewModel, vm => vm.PlaceCall, v => v._healthView, Observable.Return(EmergencyType.Amk113))
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.PlaceCall, v => v._policeView, Observable.Return(EmergencyType.Police112))
            .DisposeWith(disp);

        // Location handling
        this.OneWayBind(viewModel, vm => vm.MapViewModel.AutoFollowGps, v => v.AutoFollowGps)
            .DisposeWith(disp);
        // These bindings write through the property setters, so later changes re-tint or swap the
        // click handler; the starting values are applied below.
        this.OneWayBind(viewModel, vm => vm.IsLocationEnabled, v => v.IsLocationEnabled)
            .DisposeWith(disp);
        
        // Map UI:
        this.BindCommand(viewModel, vm => vm.MapViewModel.ToggleMapType, v => v._mapLayerView)
            .DisposeWith(disp);

        // Dispose disposables on destroy
        disp.Add(Disposable.Create(() => _locationDisposable.Disposable = Disposable.Empty));
        
        // The property setters only tint and rebind on a change, so the current values have to be
        // applied here once.
        UpdateMyPositionView();

        // If Nothing else, subscribe to permissions
        if (IsLocationEnabled) {
            // Picks the initial click behaviour; later switches come from the IsLocationEnabled
            // setter.
            SubscribeToAutoFollow();
        } else {
            SubscribeLocationPermission();
        }
    }

    private void SubscribeToAutoFollow() {
        // Assigning to the SerialDisposable disposes the previous binding or click subscription
        // first.
        _locationDisposable.Disposable = this.BindCommand(ViewModel!, vm => vm.MapViewModel.AutoFollow, v => v._myLocationView);
    }
    
    private void SubscribeLocationPermission() {
        // While location is off, every click starts the settings check instead of following.
        _locationDisposable.Disposable = _myLocationView!
            .WhenClick()
            .Subscribe(_ => ShowLocationDisabledDialog());
    }

    /// <summary>
    /// The call buttons stay visible in every state. Registration hides the map controls.
    /// </summary>
    private void UpdateUIStateInternal(MainUIState uiState) {
        ShowCallsUI(true);
        
        switch (uiState) {
            case MainUIState.Registration:
                ShowMapsUI(false);
                break;
            case MainUIState.Map:
                ShowMapsUI(true);
                break;
            default:
                // Any other state throws, so a new MainUIState member needs its own case here.
                throw new ArgumentOutOfRangeException(nameof(uiState), uiState, null);
        }
    }
    
    private void ShowMapsUI(bool visible) {
        var state = visible ? ViewStates.Visible : ViewStates.Gone;
        // The location button collapses with Gone, but the layer button uses Invisible and keeps
        // its space in the layout.
        _myLocationView!.Visibility = state;
        _mapLayerView!.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
    }

    /// <summary>
    /// Shows or hides the other-resources button and the emergency container together.
    /// </summary>
    private void ShowCallsUI(bool visible) {
        var state = visible ? ViewStates.Visible : ViewStates.Gone;
        _medicalCenterView!.Visibility = state;
        _emergencyContainer!.Visibility = state;
    }

    // Rendering GPS stuff:
    private void UpdateMyPositionView() {
        // Gray whenever location is off, whatever AutoFollowGps is; otherwise blue while following
        // and black when not.
        if (IsLocationEnabled) {
            _myLocationView!.ImageTintList = AutoFollowGps ? _followOnColor : _followOffColor;
        } else {
            _myLocationView!.ImageTintList = _noLocationColor;
        }
    }

    /// <summary>
    /// Because this is async void, every exception is caught here, as none can reach a caller; if
    /// current settings already satisfy a high-accuracy request, the check completes and nothing
    /// else happens.
    /// </summary>
    private async void ShowLocationDisabledDialog() {
        try {
            var locationRequest = LocationRequest.Create();
            locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);
            var builder = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest).SetAlwaysShow(false);

            await LocationServices.GetSettingsClient(Context!).CheckLocationSettingsAsync(builder.Build());
        }
        catch (Exception ex) {
            Log.Error(Tag, ex.ToString());
            // Only resolvable failures open the system dialog; any other failure is just logged.
            if (ex is ResolvableApiException resolvable) {
                // The result comes back to the activity under RequestLocationPermission, not
                // to this fragment.
                resolvable.StartResolutionForResult(Activity!, MainActivity.RequestLocationPermission);
            }
        }
    }
}
