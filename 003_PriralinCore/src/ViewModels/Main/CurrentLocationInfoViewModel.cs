/*
 * Shows the device's current position as formatted coordinates and lets the user copy or share it.
 * GPS availability and readings arrive through the subscriptions set up in
 * SetupCreateReactiveSubscriptions and the first-resume lookup in OnResume. Each path stores the
 * location in _lastLocation, rebuilds CurrentLocationDescription and calls UpdateUiState.
 * UpdateUiState combines IsLocationAvailable with the stored location's accuracy into a single
 * UIState for the view. Both commands stay disabled until a description exists.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Gps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Priralin.Core.ViewModels.Main;

public class CurrentLocationInfoViewModel : BaseViewModel
{
    /// <summary>
    /// Accuracy threshold for a usable fix, in the units Location.Accuracy reports. A fix at 250
    /// counts as accurate, and one at 400 or above does not.
    /// </summary>
    private const double GpsAccuracyRequirement = 400;

    private readonly AppState _appState;
    private readonly IGpsManager _gpsManager;
    private readonly CoordinateService _coordinateService;
    private readonly IShare _share;
    private readonly IClipboard _clipboard;

    /// <summary>
    /// Starts true so that only the first OnResume asks the GPS manager for its last known reading.
    /// </summary>
    private bool _isFirstTime;
    private Location? _lastLocation;
    [Reactive] private bool IsLocationAvailable { get; set; } = true;

    public CurrentLocationInfoViewModel(
        AppState appState,
        MapsConfiguration mapsConfiguration,
        CopyShareConfiguration copyShareConfiguration)
    {
        this._isFirstTime = true;
        this._appState = appState;
        this._gpsManager = mapsConfiguration.GpsManager;
        this._coordinateService = mapsConfiguration.CoordinateService;
        this._share = copyShareConfiguration.Share;
        this._clipboard = copyShareConfiguration.Clipboard;

        // Skip(1) drops the value WhenAnyValue emits on subscription, so the UI state is
        // recomputed only when availability actually changes.
        this.WhenAnyValue(vm => vm.IsLocationAvailable).Skip(1)
            .Subscribe(_ => UpdateUiState());

        // Copy and share need a description to act on, so both commands are disabled while it is
        // null.
        var canExecute = this.WhenAnyValue(vm => vm.CurrentLocationDescription)
            .Select(c => c != null);
        this.SharePosition = ReactiveCommand.CreateFromTask<FormattedCoordinateDescription, string>(this.ShareAsync, canExecute);
        this.CopyPosition = ReactiveCommand.CreateFromTask<FormattedCoordinateDescription, string>(this.CopyClipboardAsync, canExecute);
        // The toast is shown each time the copy command produces a result, after the text has been
        // set on the clipboard.
        this.CopyPosition.Subscribe(_ =>
        {
            ToastService.ShowToast(this.Localization.AddedToClipboard,
                IToastService.Duration.Short);
        });
    }

    [Reactive] public CurrentLocationInfoUIState UIState { get; private set; }

    [Reactive] public FormattedCoordinateDescription? CurrentLocationDescription { get; private set; }

    public ReactiveCommand<FormattedCoordinateDescription, string> SharePosition { get; }
    
    public ReactiveCommand<FormattedCoordinateDescription, string> CopyPosition { get; }
		
    protected override async void OnResume()
    {
        base.OnResume();
        if (this._isFirstTime)
        {
            this._isFirstTime = false;
            try
            {
                // `??=` keeps a location that the readings stream has already delivered instead of
                // replacing it with an older cached one. A failure is only logged, so availability
                // is still queried below.
                this._lastLocation ??= await this._gpsManager.GetLastReadingAsync();
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, "Error getting last location");
            }
        }
        this.IsLocationAvailable = await this._gpsManager.GetLocationAvailabilityAsync();
        this.UpdateUiState();
        if (this._lastLocation != null)
        {
            UpdateLocationDescription(this._lastLocation);
        }
    }

    protected override void SetupCreateReactiveSubscriptions(System.Reactive.Disposables.CompositeDisposable disposable)
    {
        base.SetupCreateReactiveSubscriptions(disposable);

        this._gpsManager.WhenIsLocationAvailable().ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(isAvailable =>
            {
                // Reports availability as true whenever a location is already stored, so a lost
                // signal keeps showing the last position rather than the no-GPS state.
                this.IsLocationAvailable = this._lastLocation != null | isAvailable;
            }).DisposeWith(disposable);
        this._gpsManager.WhenReading().ObserveOn(RxApp.MainThreadScheduler).Subscribe(UpdateLocationDescription).DisposeWith(disposable);
    }

    private async Task<string> CopyClipboardAsync(FormattedCoordinateDescription coordinateDescription)
    {
        var pos = GetLocationForAction(coordinateDescription, false);
        await _clipboard.SetTextAsync(pos);
        return pos;
    }

    private async Task<string> ShareAsync(FormattedCoordinateDescription coordinateDescription)
    {
        var pos = GetLocationForAction(coordinateDescription, true);
        var request = new ShareTextRequest(pos, Localization.ShareMyPosition);
        await this._share.RequestAsync(request);
        return pos;
    }

    /// <summary>
    /// A null reading clears _lastLocation but leaves the previous CurrentLocationDescription in
    /// place. UpdateUiState then falls back to NoLocation or NoGps.
    /// </summary>
    private void UpdateLocationDescription(Location? location)
    {
        _lastLocation = location;
        if (this._lastLocation != null)
        {
            this.CurrentLocationDescription =
                _coordinateService.GetFormattedCoordinateDescription(this._appState.CoordinateFormat,
                    location!.Latitude,
                    location.Longitude);
        }
        this.UpdateUiState();
    }

    private void UpdateUiState()
    {
        // Checks run in priority order. No GPS applies only when there is also no stored fix. A
        // fix with unknown accuracy is treated the same as an inaccurate one.
        if (!IsLocationAvailable && _lastLocation == null)
        {
            UIState = CurrentLocationInfoUIState.NoGps;
        }
        else if (_lastLocation == null)
        {
            UIState = CurrentLocationInfoUIState.NoLocation;
        }
        else if (_lastLocation.Accuracy is null or >= GpsAccuracyRequirement)
        {
            UIState = CurrentLocationInfoUIState.LocationAccuracy;
        }
        else
        {
            UIState = CurrentLocationInfoUIState.None;
        }
    }

    /// <summary>
    /// Joins the latitude and longitude descriptions on separate lines. For sharing, a map search
    /// link is appended on a third line.
    /// </summary>
    private static string GetLocationForAction(FormattedCoordinateDescription coordinateDescription, bool addGoogleLink)
    {
        var pos = coordinateDescription.LatitudeDescription + Environment.NewLine + coordinateDescription.LongitudeDescription;
        if (!addGoogleLink)
        {
            return pos;
        }

        // Invariant culture keeps the decimal separator a dot inside the link, for example 46.5
        // rather than 46,5 in comma-decimal cultures.
        var latStr = coordinateDescription.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
        var lngStr = coordinateDescription.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);

        var googleMapLink = $"https://www.google.com/maps/search/?api=1&query={latStr},{lngStr}";
        return pos + Environment.NewLine + googleMapLink;
    }
}
