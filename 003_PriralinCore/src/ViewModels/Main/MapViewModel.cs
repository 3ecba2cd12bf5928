/*
 * Drives a map screen that shows defibrillator locations and the user's GPS position. At creation
 * it loads defibrillators from the cache. If the cache is empty, it forces a repository refresh
 * ten seconds later. Location permission feeds HavePermission, which starts the GPS listener when
 * it is not already listening. Each reading goes through OnLocationChanged to the map delegate and
 * CurrentPosition, and ShowMapUI turns true only once permission is held and a first position has
 * arrived. A quarter-hour timer asks the delegate to refresh opening hours, and disposing the
 * create-time subscriptions stops GPS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Priralin.Gps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;

namespace Priralin.Core.ViewModels.Main;

public class MapViewModel : BaseViewModel {
    private readonly GpsRequest _gpsRequest;
    private readonly AppState _appState;
    private readonly IRegistrationPermissions _registrationPermissions;
    private readonly IGpsManager _gpsManager;
    private readonly CoordinateService _coordinateService;

    private IMapDelegate? _mapDelegate;

#pragma warning disable CS8618
    public MapViewModel(AppState appState, IRegistrationPermissions registrationPermissions, MapsConfiguration mapsConfiguration,
        IMainViewController mainViewController
    ) {
        _gpsRequest = new GpsRequest { Interval = TimeSpan.FromSeconds(4), ThrottledInterval = TimeSpan.FromSeconds(5), Priority = GpsPriority.Balanced };
        _appState = appState;
        _registrationPermissions = registrationPermissions;
        _gpsManager = mapsConfiguration.GpsManager;
        _coordinateService = mapsConfiguration.CoordinateService;
        AutoFollowGps = true;
        Defibrillators = Array.Empty<Defibrillator>();
#pragma warning restore CS8618

        // This only seeds the value; the subscription on appState.Phone in
        // SetupCreateReactiveSubscriptions keeps ShowMarkers in step with later phone changes.
        ShowMarkers = !string.IsNullOrEmpty(appState.Phone);
        MapType = appState.MapType;
        StartGps = ReactiveCommand.CreateFromTask(async cancellationToken => await _gpsManager.StartListener(_gpsRequest));
        WireCommand(StartGps);
        StopGps = ReactiveCommand.CreateFromTask(async cancellationToken => await _gpsManager.StopListener());
        WireCommand(StopGps);

        ToggleMapType = ReactiveCommand.Create(() => {
            // Only Street switches to Satellite; every other MapType value, Satellite included,
            // becomes Street, and the choice is written back to appState so it persists.
            MapType = MapType == MapType.Street ? MapType.Satellite : MapType.Street;
            appState.MapType = MapType;
        });

        FetchData = ReactiveCommand.CreateFromTask<bool, Defibrillator[]>(async forceRefresh => await mapsConfiguration.DefibrillatorRepository.GetItemsAsync(forceRefresh));
        FetchData.Subscribe(items => {
            // Replacing the array only when AreListEquals reports a difference avoids raising a
            // Defibrillators change, and a map redraw, for an identical result.
            if (!Defibrillators.AreListEquals(items)) {
                Defibrillators = items;
            }
        });
        WireCommand(FetchData);

        FetchCacheData = ReactiveCommand.CreateFromTask(async cancellationToken => await mapsConfiguration.DefibrillatorRepository.GetItemsFromCacheAsync());
        // This subscription always assigns, even an empty array, so the cache result replaces
        // whatever was shown before.
        FetchCacheData.Subscribe(items => Defibrillators = items);
        FetchCacheData.Subscribe(async items => {
            // When the cache is empty, the command waits ten seconds and then runs FetchData with
            // forceRefresh set to true, so an empty cache still leads to a fetch.
            if (items.Length == 0) {
                // If no cache found lets wait some time and refresh
                await Task.Delay(TimeSpan.FromSeconds(10));
                FetchData.SafeExecute(true);
            }
        });
        WireCommand(FetchCacheData);

        // Re-enables following and, if a position is already known, re-centres at once instead of
        // waiting for the next GPS reading.
        AutoFollow = ReactiveCommand.Create(() => {
            AutoFollowGps = true;
            if (CurrentPosition != null) {
                MapDelegate?.OnCurrentUserLocation(CurrentPosition, AutoFollowGps);
            }
        });

        ShowMarker = ReactiveCommand.Create<Defibrillator>(mainViewController.OnDefibrillatorClicked);
        ClearMarker = ReactiveCommand.Create(mainViewController.ClearDefibrillator);
    }

    [ObservableAsProperty]
    public bool ShowMapUI { get; } = false;

    [Reactive]
    private Location? CurrentPosition { get; set; }

    [Reactive]
    private bool HavePermission { get; set; }

    [Reactive]
    public bool ShowMarkers { get; private set; }

    [Reactive]
    public MapType MapType { get; private set; }

    [Reactive]
    public bool AutoFollowGps { get; set; }

    [Reactive]
    public bool ShowMyLocation { get; private set; }

    [Reactive]
    public Defibrillator[] Defibrillators { get; private set; }

    public IMapDelegate? MapDelegate {
        get => _mapDelegate;
        set {
            // A new non-null delegate gets the last known position replayed, so a freshly attached
            // map shows the user without waiting for a reading.
            if (_mapDelegate == value) {
                return;
            }
            _mapDelegate = value;
            if (value != null && CurrentPosition != null) {
                OnLocationChanged(CurrentPosition);
            }
        }
    }

    private ReactiveCommand<Unit, Unit> StartGps { get; }
    private ReactiveCommand<Unit, Unit> StopGps { get; }

    public ReactiveCommand<Unit, Unit> ToggleMapType { get; }
    private ReactiveCommand<Unit, Defibrillator[]> FetchCacheData { get; }
    private ReactiveCommand<bool, Defibrillator[]> FetchData { get; }
    public ReactiveCommand<Unit, Unit> AutoFollow { get; }
    public ReactiveCommand<Defibrillator, Unit> ShowMarker { get; }
    public ReactiveCommand<Unit, Unit> ClearMarker { get; }

    public FormattedCoordinateDescription GetFormattedCoordinateDescription(double latitude, double longitude) {
        return _coordinateService.GetFormattedCoordinateDescription(_appState.CoordinateFormat, latitude, longitude);
    }

    public static Defibrillator[] GetDefibrillatorsOrderList(IEnumerable<Defibrillator> defibrillators) {
        // OrderBy on a bool sorts false before true, so entries whose IsOpen() is false come
        // first, each group then sorted by SiteName.
        return defibrillators.OrderBy(i => i.IsOpen()).ThenBy(i => i.SiteName).ToArray();
    }

    protected override void OnCreate() {
        base.OnCreate();
        FetchCacheData.SafeExecute();
    }

    protected override void OnResume() {
        base.OnResume();
        // Permission is read again on each resume, because it may have changed outside the app;
        // IsListening prevents a second start.
        HavePermission = _registrationPermissions.PermissionsStatus().HaveLocationPermission;
        if (HavePermission && !_gpsManager.IsListening) {
            StartGps.SafeExecute();
        }
    }

    protected override void SetupReactiveSubscriptions(CompositeDisposable disposable) {
        base.SetupReactiveSubscriptions(disposable);
        StartDefibrillatorUpdate().DisposeWith(disposable);
    }
    
    private IDisposable StartDefibrillatorUpdate() {
        // set next refresh to xx:00, xx:15, xx:30, xx:45
        var minute = DateTime.Now.Minute / 15.0f;
        minute %= 1;
        minute *= 15;
        // The first delay lands on the next quarter hour, for example at 10:07:20 the fraction is
        // 7/15 ≈ 0.467, times 15 gives 7, and the delay is 900 − (20 + 420) = 460 s, firing at
        // 10:15:00. StartWith(0) makes that first tick emit at once, then Interval repeats every
        // 15 minutes. At exactly 10:15:00 the delay is a full 900 s.
        return Observable.Timer(TimeSpan.FromSeconds(15 * 60 - (DateTime.Now.Second + minute * 60)))
            .SelectMany(_ => Observable.Interval(TimeSpan.FromMinutes(15)).StartWith(0L))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ => {
                // With no delegate attached the tick is dropped, not queued.
                MapDelegate?.RefreshOpeningHours();
            });
    }

    protected override void SetupCreateReactiveSubscriptions(CompositeDisposable disposable) {
        base.SetupCreateReactiveSubscriptions(disposable);

        _appState.WhenAnyValue(state => state.Phone, p => !string.IsNullOrEmpty(p))
            .BindTo(this, vm => vm.ShowMarkers)
            .DisposeWith(disposable);
        // StartWith supplies the current status, so HavePermission is set before any change event
        // arrives.
        _registrationPermissions.WhenStatusChanged.StartWith(_registrationPermissions.PermissionsStatus()).Select(i => i.HaveLocationPermission)
            .BindTo(this, vm => vm.HavePermission)
            .DisposeWith(disposable);

        // Take(1) makes this emit true once, on the first non-null position. CombineLatest emits
        // nothing until both sources have a value, so ShowMapUI stays false until then, and
        // afterwards only permission changes toggle it.
        var currentLocationReceived = this.WhenAnyValue(vm => vm.CurrentPosition).WhereNotNull().Take(1).Select(_ => true);
        this.WhenAnyValue(vm => vm.HavePermission)
            .CombineLatest(currentLocationReceived, (p, l) => {
                if (p && l) {
                    Logger.LogDebug("Showing map UI because got permission + user location");
                } else {
                    Logger.LogDebug("Hiding map UI because permission->{Permission} user location->{Location}", p, l);
                }

                return p && l;
            })
            .ToPropertyEx(this, vm => vm.ShowMapUI)
            .DisposeWith(disposable);

        // Starts GPS as soon as permission turns true during the view model's life, not only on
        // resume; the IsListening check avoids a duplicate start.
        this.WhenAnyValue(vm => vm.HavePermission).Subscribe(havePermission => {
            if (havePermission && !_gpsManager.IsListening) {
                StartGps.SafeExecute();
            }
        }).DisposeWith(disposable);

        // Runs StopGps when the composite is disposed, tying the listener's lifetime to these
        // subscriptions.
        Disposable.Create(() => {
            StopGps.SafeExecute();
        }).DisposeWith(disposable);

        // Readings are moved to the main thread before they touch the delegate and reactive
        // properties.
        _gpsManager.WhenReading().ObserveOn(RxApp.MainThreadScheduler).Subscribe(OnLocationChanged).DisposeWith(disposable);
    }

    private void OnLocationChanged(Location location) {
        if (location == null) {
            return;
        }

        // The delegate is told before CurrentPosition changes, using the current AutoFollowGps
        // value.
        MapDelegate?.OnCurrentUserLocation(location, AutoFollowGps);
        CurrentPosition = location;
        // The dot is shown only for fresh fixes: a reading stamped 30 s ago gives true, while one
        // 90 s old gives false.
        ShowMyLocation = (DateTime.UtcNow - CurrentPosition.Timestamp).TotalSeconds < 60;
    }
}
