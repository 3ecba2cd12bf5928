/*
 * Runs the main screen. Map and overlay fragments sit in fixed containers, and one swappable top
 * fragment (registration, current-location info or defibrillator info) fills the header container.
 * The view model drives the activity through the delegate methods such as UpdateUIState,
 * ShowNotification and ShowDefibrillatorInfo. ReactiveUI bindings push the menu and warning flags
 * into private properties whose setters act only when the value changes. The header, menu, warning
 * and UI-state flags are saved as JSON, so after recreation the fragments restored by the fragment
 * manager are rewired to view models instead of being rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Microsoft.Extensions.Logging;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.Transitions;
using Google.Android.Material.Dialog;
using Google.Common.Util.Concurrent;
using Priralin.Core.Dto;
using Priralin.Core.ViewModels.Main;
using Priralin.Core.ViewModels.Main.Registration;
using Priralin.Droid.Activities.Main.Registration;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using ReactiveUI;
using Tormelia.Core.Extended.Extensions;
using Tormelia.Droid.Extended;
using Tormelia.Droid.Extended.Extensions;
using Activity = Android.App.Activity;
using OperatingSystem = System.OperatingSystem;
using Runnable = Java.Lang.Runnable;
using Unit = System.Reactive.Unit;

namespace Priralin.Droid.Activities.Main;

/// <summary>
/// Orientation and screen-size changes are declared as handled, so Android does not recreate the
/// activity for them. The saved-state path serves other recreations.
/// </summary>
[Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/SplashTheme")]
public class MainActivity : BaseActivity<MainViewModel>, IMainViewUIDelegate, IMainFragmentHost
{
    /// <summary>
    /// When a result arrives with this request code and Ok, OnActivityResult refreshes location
    /// availability in the view model.
    /// </summary>
    public const int RequestLocationPermission = 5431;
    /// <summary>
    /// Bundle key under which OnSaveInstanceState stores the JSON snapshot of MainActivityConfig.
    /// </summary>
    private const string CurrentConfigurationKey = "current_configuration_key";
    /// <summary>
    /// Every top-fragment replace uses this tag, so RestoreCurrentConfiguration can find the
    /// current top fragment again with FindFragmentByTag.
    /// </summary>
    private const string TopFragmentTag = "top_fragment_tag";
    /// <summary>
    /// Stays null until the menu is inflated. HandleSettingsMenu ignores null, so flag changes made
    /// earlier are applied when SetupMenuInterface runs.
    /// </summary>
    private Android.Views.IMenuItem _settingsMenuItem;

    /// <summary>
    /// Fragments that receive every UI-state change. SetupFragments fills it on a fresh start, and
    /// RestoreCurrentConfiguration fills it after recreation.
    /// </summary>
    private readonly List<IMainFragment> _mainFragments = new();
    /// <summary>
    /// The fragment now in main_top_container, or null when the header is empty. Show and hide
    /// compare against it by reference to skip redundant transactions.
    /// </summary>
    private AndroidX.Fragment.App.Fragment _currentTopFragment;
    private RegistrationFragment _registrationFragment;
    private MapFragmentEx _mapFragment;
    private OverlayFragment _overlayFragment;
    private CurrentLocationInfoFragment _currentLocationInfoFragment;

    /// <summary>
    /// Makes the unused-app-restrictions check run at most once per activity instance, the first
    /// time the Map state is reached.
    /// </summary>
    private bool _didCheckRestrictionPermission;
    /// <summary>
    /// While true, ShowNotification and HideNotification only update the remembered view model and
    /// leave the notification view untouched.
    /// </summary>
    private bool _isRestrictionNotificationVisible;
    private NotificationViewHost _notificationViewHost;
    /// <summary>
    /// The last notification requested, so the restriction check can show it again afterwards.
    /// </summary>
    private NotificationViewModel _lastNotificationViewModel;

    private bool _isHeaderOpen;
    private bool _showMenu;
    private bool _showExpandButton;
    /// <summary>
    /// Null until the first UpdateUIState, so that first call never matches the early-return check.
    /// </summary>
    private MainUIState? _uiState;
    private bool _showWarning;

    /// <summary>
    /// The setter runs HandleIsHeaderOpen only on a real change. Writing _isHeaderOpen directly, as
    /// ShowDefibrillatorInfo and the restore path do, changes the flag without that side effect.
    /// </summary>
    private bool IsHeaderOpen
    {
        get => _isHeaderOpen;
        set
        {
            if (_isHeaderOpen == value)
                return;

            _isHeaderOpen = value;
            HandleIsHeaderOpen(value);
        }
    }

    private bool ShowMenu
    {
        get => _showMenu;
        set
        {
            if (_showMenu == value)
                return;

            _showMenu = value;
            HandleMenu(value);
        }
    }

    private bool ShowExpandButton
    {
        get => _showExpandButton;
        set
        {
            if (_showExpandButton == value)
                return;

            _showExpandButton = value;
            HandleShowExpandButton(value);
        }
    }

    /// <summary>
    /// A change only retints the settings icon. Its visibility still follows ShowMenu.
    /// </summary>
    private bool ShowWarning
    {
        get => _showWarning;
        set
        {
            if (_showWarning == value)
                return;

            _showWarning = value;
            HandleSettingsMenu(_settingsMenuItem, ShowMenu, _showWarning);
        }
    }

    /// <summary>
    /// Usable height is the display height minus the status bar and action bar, measured once
    /// during SetupUserInterface.
    /// </summary>
    public Android.Util.Size ScreenSize { get; private set; }

    protected override int ContentViewId => Resource.Layout.activity_main;
    protected override bool ShowSplashScreen => true;
    public bool DialogForPhoneRequired => true;

    public void OpenHeader(bool isOpen)
    {
        IsHeaderOpen = isOpen;
    }

    /// <summary>
    /// A repeated state returns early. Each fragment is updated first, then the top area is chosen.
    /// For Map with the header closed, the expand button is shown and the top fragment is removed.
    /// Any state other than Registration or Map throws.
    /// </summary>
    public void UpdateUIState(MainUIState state, MainViewModel viewModel)
    {
        if (_uiState == state)
            return;

        Logger.LogDebug("Updating UIState:{State}", state);

        _uiState = state;

        foreach (var fragment in _mainFragments)
        {
            fragment.UpdateUIState(state, viewModel);
        }

        // Only the reference is dropped. The fragment leaves the container when the next top
        // fragment replaces it or is hidden.
        if (state != MainUIState.Registration && _registrationFragment is not null)
        {
            _registrationFragment = null;
        }

        switch (state)
        {
            case MainUIState.Registration:
                ShowRegistrationUI(viewModel.RegistrationViewModel);
                break;
            case MainUIState.Map:
                // The first time Map is reached, the restriction status check runs once.
                if (_didCheckRestrictionPermission is false)
                {
                    _didCheckRestrictionPermission = true;
                    CheckUnusedAppRestrictionsStatus();
                }

                ShowExpandButton = true;
                if (IsHeaderOpen)
                {
                    ShowCurrentLocationInfoUI();
                }
                else
                {
                    HideTopFragment();
                }

                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    public void ShowNotification(NotificationViewModel notificationViewModel)
    {
        // The model is stored before the visibility check so the restriction listener can show it
        // later.
        _lastNotificationViewModel = notificationViewModel;

        if (_isRestrictionNotificationVisible)
            return;

        ShowNotificationInternal(notificationViewModel);
    }

    public void HideNotification()
    {
        // Clearing the stored model also stops the restriction listener from showing it again.
        _lastNotificationViewModel = null;

        if (_isRestrictionNotificationVisible)
            return;

        _notificationViewHost.View.Visibility = ViewStates.Gone;
        _notificationViewHost.ViewModel = null;
    }

    private void ShowNotificationInternal(NotificationViewModel notificationViewModel)
    {
        _notificationViewHost.View.Visibility = ViewStates.Visible;
        _notificationViewHost.ViewModel = notificationViewModel;
    }

    /// <summary>
    /// When the header is closed, the backing field is set directly and the fragment is passed on,
    /// so HandleIsHeaderOpen shows this fragment instead of the location info the setter path would
    /// show. Outside the Map state HandleIsHeaderOpen returns early, which leaves the flag true
    /// with nothing shown.
    /// </summary>
    public void ShowDefibrillatorInfo(DefibrillatorInfoViewModel viewModel)
    {
        var defibrillatorInfoFragment = new DefibrillatorInfoFragment { ViewModel = viewModel };

        if (IsHeaderOpen is false)
        {
            _isHeaderOpen = true;
            HandleIsHeaderOpen(true, defibrillatorInfoFragment);
            return;
        }

        ShowTopFragment(defibrillatorInfoFragment);
    }

    public void HideDefibrillatorInfo()
    {
        // The location-info fragment takes over the header only while the header is open in the
        // Map state.
        if (IsHeaderOpen && ViewModel.UIState == MainUIState.Map)
        {
            ShowCurrentLocationInfoUI();
        }
    }

    /// <summary>
    /// Shows a cancelable dialog listing the items. Tapping an item runs ShowMarker on the map view
    /// model and dismisses the dialog.
    /// </summary>
    public void ShowDefibrillatorList(Defibrillator[] items)
    {
        var alertDialogBuilder = new MaterialAlertDialogBuilder(this);
        alertDialogBuilder.SetTitle(Resource.String.title_defibrillator_list);
        alertDialogBuilder.SetCancelable(true);

        var recyclerView = new RecyclerView(this);
        recyclerView.SetLayoutManager(new LinearLayoutManager(this));
        var padding = 16.DpToPixelsI(this);
        recyclerView.SetPadding(padding, 5.DpToPixelsI(this), padding, 0);
        var adapter = new DefibrillatorAdapter(items, this);
        recyclerView.SetAdapter(adapter);
        recyclerView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
        alertDialogBuilder.SetView(recyclerView);

        var dialog = alertDialogBuilder.Create();
        // A dim amount of zero keeps the map behind the dialog undimmed.
        dialog.Window.SetDimAmount(0f);
        dialog.Show();

        // All three subscriptions share one container so that either closing path releases them
        // together.
        var disp = new CompositeDisposable();
        adapter.OnItemSelected.Subscribe(item =>
            {
                ViewModel.MapViewModel.ShowMarker.SafeExecute(item);
                dialog.Dismiss();
            })
            .DisposeWith(disp);

        dialog.WhenDismissed()
            .Subscribe(OnClosedDialog)
            .DisposeWith(disp);

        dialog.WhenCanceled()
            .Subscribe(OnClosedDialog)
            .DisposeWith(disp);

        return;

        // Dismiss and cancel may both fire. Disposing an already-disposed CompositeDisposable does
        // nothing, so a second call is harmless.
        void OnClosedDialog(Unit _)
        {
            disp.Dispose();
            dialog = null;
        }
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        // Only the home button is handled here, and it toggles the header. The local flag flips
        // first, so the UI updates before the view model command runs.
        if (item.ItemId != Android.Resource.Id.Home)
            return base.OnOptionsItemSelected(item);

        IsHeaderOpen = !IsHeaderOpen;
        ViewModel?.ToggleHeaderOpen.SafeExecute();
        return true;
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        if (requestCode != RequestLocationPermission || resultCode != Result.Ok)
            return;

        ViewModel?.RefreshLocationEnabled();
    }

    /// <summary>
    /// Only the five presentation flags are saved. The fragments themselves are restored by the
    /// fragment manager.
    /// </summary>
    protected override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);

        var config = new MainActivityConfig(IsHeaderOpen, ShowExpandButton, ShowMenu, ShowWarning, _uiState);
        outState.PutString(CurrentConfigurationKey, JsonConvert.SerializeObject(config));
    }

    /// <summary>
    /// Android platform helpers and the screen metrics are set up before any UI work. A saved
    /// configuration rewires existing fragments; otherwise fragments are built and the initial
    /// state is applied. UIDelegate is assigned last, so view-model callbacks cannot arrive before
    /// the notification host and fragments exist.
    /// </summary>
    protected override void SetupUserInterface(Bundle savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);
        Platform.Init(this, savedInstanceState);
        SetTaskDescription();
        SetScreenSize();

        Title = "";
        SupportActionBar.SetDisplayHomeAsUpEnabled(false);
        SupportActionBar.SetDisplayShowTitleEnabled(false);
        SupportActionBar.SetHomeButtonEnabled(true);
        SetHeaderIconToolbar(ViewModel.IsHeaderOpen);

        _notificationViewHost = new NotificationViewHost(this, FindViewById(Resource.Id.main_notification_text_view_host));
        if (savedInstanceState is not null && savedInstanceState.ContainsKey(CurrentConfigurationKey))
        {
            RestoreCurrentConfiguration(savedInstanceState);
        }
        else
        {
            SetupFragments(ViewModel);
            // HandleMenu is called directly because the ShowMenu setter would do nothing when the
            // view model's value equals the default false.
            HandleMenu(ViewModel.ShowMenu);
            UpdateUIState(ViewModel.UIState, ViewModel);
            HideNotification();
        }

        ViewModel.UIDelegate = this;
    }

    protected override bool SetupMenuInterface(IMenu menu)
    {
        MenuInflater.Inflate(Resource.Menu.activity_main_menu, menu);
        _settingsMenuItem = menu.FindItem(Resource.Id.main_settings_menu_action);

        // The menu item now exists, so the current flags are applied to it.
        HandleSettingsMenu(_settingsMenuItem, ShowMenu, ShowWarning);

        return true;
    }

    protected override void SetupMenuReactiveSubscriptions(IMenu menu, CompositeDisposable disp)
    {
        base.SetupMenuReactiveSubscriptions(menu, disp);

        // Binds the Settings command to the settings menu item for the lifetime of this menu's
        // subscriptions.
        this.BindCommand(ViewModel, vm => vm.Settings, v => v._settingsMenuItem)
            .DisposeWith(disp);
    }

    protected override void SetupReactiveSubscriptions(CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(disp);

        // The notification host's own subscriptions share the activity's disposable.
        _notificationViewHost.SetupReactiveSubscriptions(disp);
    }

    protected override void SetupReactiveSubscriptions(MainViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // These bindings feed the change-only setters, so repeated values cause no UI work.
        this.OneWayBind(viewModel, vm => vm.ShowWarning, v => v.ShowWarning)
            .DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.ShowMenu, v => v.ShowMenu)
            .DisposeWith(disp);
    }

    private void HandleShowExpandButton(bool isVisible)
    {
        SupportActionBar.SetDisplayHomeAsUpEnabled(isVisible);
    }

    /// <summary>
    /// Does nothing outside the Map state. When open, a given fragment is shown in place of the
    /// default location-info fragment. When closed, the top fragment is removed.
    /// </summary>
    private void HandleIsHeaderOpen(bool isOpen, AndroidX.Fragment.App.Fragment fragment = null)
    {
        if (ViewModel.UIState != MainUIState.Map)
            return;

        SetHeaderIconToolbar(isOpen);
        if (isOpen)
        {
            if (fragment is null)
            {
                ShowCurrentLocationInfoUI();
            }
            else
            {
                ShowTopFragment(fragment);
            }
        }
        else
        {
            HideTopFragment();
        }
    }

    /// <summary>
    /// A single flag controls both the expand button and the visibility of the settings item.
    /// </summary>
    private void HandleMenu(bool isRegister)
    {
        ShowExpandButton = isRegister;

        HandleSettingsMenu(_settingsMenuItem, isRegister, ShowWarning);
    }

    /// <summary>
    /// Open shows the back arrow with the close label; closed shows the menu icon with the open
    /// label. In dark theme the drawable is tinted explicitly before it is set.
    /// </summary>
    private void SetHeaderIconToolbar(bool isOpen)
    {
        var title = GetString(isOpen ? Resource.String.label_header_close : Resource.String.label_header_open);
        var icon = isOpen ? Resource.Drawable.ic_arrow_back : Resource.Drawable.ic_menu;
        if (ThemeManager.GetCurrentThemeWithSystem(this) == ThemeType.DarkTheme)
        {
            var color = ContextCompat.GetColor(this, Resource.Color.colorOnSurfaceDark);
            var drawable = ContextCompat.GetDrawable(this, icon).SetCompatTint(color);
            SupportActionBar.SetHomeAsUpIndicator(drawable);
        }
        else
        {
            SupportActionBar.SetHomeAsUpIndicator(icon);
        }

        SupportActionBar.SetHomeActionContentDescription(title);
    }

    /// <summary>
    /// The warning tint takes precedence. Without a warning, dark theme applies the on-surface
    /// color and light theme clears the tint list to restore the drawable's own colors.
    /// </summary>
    private void HandleSettingsMenu(IMenuItem menuItem, bool isVisible, bool showWarning)
    {
        if (menuItem is null)
            return;

        menuItem.SetVisible(isVisible);

        var icon = menuItem.Icon;
        if (icon is null)
            return;

        if (showWarning)
        {
            icon.SetTint(ContextCompat.GetColor(this, Resource.Color.colorWarning));
            return;
        }

        if (ThemeManager.GetCurrentThemeWithSystem(this) == ThemeType.DarkTheme)
        {
            icon.SetTint(ContextCompat.GetColor(this, Resource.Color.colorOnSurfaceDark));
        }
        else
        {
            icon.SetTintList(null);
        }
    }

    private void ShowCurrentLocationInfoUI()
    {
        // Skips the transaction when the location-info fragment is already on top.
        if (_currentTopFragment == _currentLocationInfoFragment && _currentTopFragment is not null)
            return;

        ShowTopFragment(_currentLocationInfoFragment);
    }

    private void ShowRegistrationUI(RegistrationViewModel viewModel)
    {
        // A new registration fragment is created on each call, so ShowTopFragment never sees it as
        // already shown.
        _registrationFragment = new RegistrationFragment()
        {
            ViewModel = viewModel
        };

        ShowTopFragment(_registrationFragment);
    }

    /// <summary>
    /// The new fragment is recorded before the commit. After the commit callback, a one-shot
    /// pre-draw listener starts a 200 ms auto transition so the container's change animates on the
    /// next frame.
    /// </summary>
    private void ShowTopFragment(AndroidX.Fragment.App.Fragment fragment)
    {
        if (_currentTopFragment == fragment)
            return;

        _currentTopFragment = fragment;
        SupportFragmentManager.BeginTransaction()
            .Replace(Resource.Id.main_top_container, fragment, TopFragmentTag)
            .CommitSafe(Lifecycle, new FragmentTransactionSafeCallback(() =>
            {
                ViewGroup topContainer = FindViewById<ViewGroup>(Resource.Id.main_top_container);
                OneShotPreDrawListener.Add(topContainer, new Runnable(() =>
                {
                    var autoTransition = new AutoTransition();
                    autoTransition.SetDuration(200);
                    TransitionManager.BeginDelayedTransition(topContainer, autoTransition);
                    topContainer = null;
                }));
            }, null));
    }

    private void HideTopFragment()
    {
        if (_currentTopFragment is null)
            return;

        // The reference is cleared before removal, so a following show call is not skipped as
        // already shown.
        var fragment = _currentTopFragment;
        _currentTopFragment = null;

        SupportFragmentManager.BeginTransaction()
            .Remove(fragment)
            .CommitSafe(Lifecycle, new FragmentTransactionSafeCallback(() =>
            {
                var topContainer = FindViewById<ViewGroup>(Resource.Id.main_top_container);

                var autoTransition = new AutoTransition();
                autoTransition.SetDuration(200);
                TransitionManager.BeginDelayedTransition(topContainer, autoTransition);
            }, null));
    }

    /// <summary>
    /// CommitNow attaches both fragments synchronously, before the first UpdateUIState forwards the
    /// state to them.
    /// </summary>
    private void SetupFragments(MainViewModel viewModel)
    {
        _overlayFragment = new OverlayFragment { ViewModel = viewModel };
        _mapFragment = new MapFragmentEx { ViewModel = viewModel.MapViewModel };

        _mainFragments.Add(_overlayFragment);
        _mainFragments.Add(_mapFragment);
        _currentLocationInfoFragment = new CurrentLocationInfoFragment { ViewModel = viewModel.CurrentLocationInfoViewModel };

        SupportFragmentManager.BeginTransaction()
            .Replace(Resource.Id.main_map_container, _mapFragment)
            .CommitNow();
        SupportFragmentManager.BeginTransaction()
            .Replace(Resource.Id.main_overlay_container, _overlayFragment)
            .CommitNow();
    }

    /// <summary>
    /// Reads the saved flags, then reattaches each surviving fragment to the current view model and
    /// records it. Missing pieces are recreated, and the header is reapplied last.
    /// </summary>
    private void RestoreCurrentConfiguration(Bundle savedInstanceState)
    {
        var config = JsonConvert.DeserializeObject<MainActivityConfig>(savedInstanceState.GetString(CurrentConfigurationKey));
        _uiState = config.UIState;
        _currentTopFragment = SupportFragmentManager.FindFragmentByTag(TopFragmentTag);
        // DefibrillatorInfoFragment is not in the switch below, so its view model is reattached
        // here.
        if (_currentTopFragment is DefibrillatorInfoFragment defibrillatorInfoFragment)
        {
            defibrillatorInfoFragment.ViewModel = ViewModel.DefibrillatorInfoViewModel;
        }

        foreach (var fragment in SupportFragmentManager.Fragments)
        {
            switch (fragment)
            {
                case RegistrationFragment registrationFragment:
                    _registrationFragment = registrationFragment;
                    _registrationFragment.ViewModel = ViewModel.RegistrationViewModel;
                    break;
                case MapFragmentEx mapFragment:
                    _mapFragment = mapFragment;
                    _mapFragment.ViewModel = ViewModel.MapViewModel;
                    break;
                case CurrentLocationInfoFragment currentLocationInfoFragment:
                    _currentLocationInfoFragment = currentLocationInfoFragment;
                    _currentLocationInfoFragment.ViewModel = ViewModel.CurrentLocationInfoViewModel;
                    break;
                case OverlayFragment overlayFragment:
                    _overlayFragment = overlayFragment;
                    _overlayFragment.ViewModel = ViewModel;
                    break;
            }

            if (fragment is IMainFragment mainFragment)
            {
                _mainFragments.Add(mainFragment);
                // Restored main fragments get the saved state immediately, because UpdateUIState
                // will not run again for an unchanged state.
                if (_uiState.HasValue)
                {
                    mainFragment.UpdateUIState(_uiState.Value, ViewModel);
                }
            }
        }

        // The location-info fragment is created here if the fragment manager held none, for
        // example when it was never shown.
        if (_currentLocationInfoFragment is null)
        {
            _currentLocationInfoFragment = new CurrentLocationInfoFragment { ViewModel = ViewModel.CurrentLocationInfoViewModel };
        }

        // ShowMenu goes through its setter, which also sets the expand button. ShowExpandButton is
        // applied after it, so the saved value wins. Header and warning are set on their fields,
        // and HandleIsHeaderOpen then shows the restored top fragment or location info.
        ShowMenu = config.ShowMenu;
        _isHeaderOpen = config.IsHeaderOpen;
        _showWarning = config.ShowWarning;
        ShowExpandButton = config.ShowExpandButton;
        HandleIsHeaderOpen(_isHeaderOpen, _currentTopFragment);
    }

    /// <summary>
    /// Sets the recent-apps entry. From API 33 a builder with the monochrome icon is used, from 28
    /// a resource-id constructor, and below that the icon is decoded to a bitmap.
    /// </summary>
    private void SetTaskDescription()
    {
        var title = GetString(Resource.String.app_name);
        var primaryColor = ContextCompat.GetColor(this, Resource.Color.colorPrimary);
        var color = new Color(primaryColor);

        ActivityManager.TaskDescription taskDesc;
        if (OperatingSystem.IsAndroidVersionAtLeast(33))
        {
            taskDesc = new ActivityManager.TaskDescription.Builder()
                .SetLabel(title)
#pragma warning disable CA1416
                .SetIcon(Resource.Mipmap.ic_launcher_monochrome)
#pragma warning restore CA1416
                .SetBackgroundColor(color)
                .Build();
        }
        else if (OperatingSystem.IsAndroidVersionAtLeast(28))
        {
            taskDesc = new ActivityManager.TaskDescription(title, Resource.Mipmap.ic_launcher, color);
        }
        else
        {
            var icon = BitmapFactory.DecodeResource(Resources, Resource.Mipmap.ic_launcher);
            taskDesc = new ActivityManager.TaskDescription(title, icon, color);
        }

        SetTaskDescription(taskDesc);
    }

    private void SetScreenSize()
    {
        var statusBarHeight = this.GetStatusBarHeight();
        var actionBarHeight = this.GetActionbarSize();

        var metrics = Resources!.DisplayMetrics;
        // For example, a 2000 px display with a 60 px status bar and a 150 px action bar gives a
        // height of 1790.
        ScreenSize = new Android.Util.Size(metrics.WidthPixels, metrics.HeightPixels - statusBarHeight - actionBarHeight);
    }

    /// <summary>
    /// The status is fetched asynchronously and the listener runs on the main executor. For the
    /// three listed statuses, the restriction settings screen is opened with request code 5555, and
    /// any remembered notification is shown again.
    /// </summary>
    private void CheckUnusedAppRestrictionsStatus()
    {
        IListenableFuture future = PackageManagerCompat.GetUnusedAppRestrictionsStatus(this);
        future.AddListener(new Runnable(() =>
            {
                // Only restrictions that are on send the user to the settings screen.
                if (((Integer)future.Get()!).IntValue() is not (UnusedAppRestrictionsConstants.Api30Backport
                    or UnusedAppRestrictionsConstants.Api30 or UnusedAppRestrictionsConstants.Api31))
                    return;

                var intent = IntentCompat.CreateManageUnusedAppRestrictionsIntent(this, PackageName);
                StartActivityForResult(intent, 5555);
                _isRestrictionNotificationVisible = false;
                if (_lastNotificationViewModel is not null)
                {
                    ShowNotification(_lastNotificationViewModel);
                }
            }),
            ContextCompat.GetMainExecutor(this));
    }

    /// <summary>
    /// JSON snapshot of the view flags. JsonConstructor lets Newtonsoft.Json fill the get-only
    /// properties through constructor parameters matched by name.
    /// </summary>
    private class MainActivityConfig
    {
        [JsonConstructor]
        public MainActivityConfig(bool isHeaderOpen, bool showExpandButton, bool showMenu, bool showWarning,
            MainUIState? uiState)
        {
            IsHeaderOpen = isHeaderOpen;
            ShowExpandButton = showExpandButton;
            ShowMenu = showMenu;
            ShowWarning = showWarning;
            UIState = uiState;
        }

        public bool IsHeaderOpen { get; }
        public bool ShowExpandButton { get; }
        public bool ShowMenu { get; }
        public bool ShowWarning { get; }
        public MainUIState? UIState { get; }
    }
}
