/*
 * Presents a single defibrillator site, with its name as the title, a floor and description text,
 * the distance from the user and its current opening status. The distance is first computed from
 * the location passed in. It is then recomputed for every non-null GPS reading. Opening hours are
 * read at construction and refreshed by a timer aligned to quarter hours. Both subscriptions are
 * tied to the disposable given to SetupReactiveSubscriptions. The commands open the platform map
 * for navigation or push a disclaimer web view.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Priralin.Core.Dto;
using Priralin.Core.Extensions;
using Priralin.Core.Utils;
using Priralin.Gps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using IMap = Microsoft.Maui.ApplicationModel.IMap;

namespace Priralin.Core.ViewModels.Main;

public class DefibrillatorInfoViewModel : BaseViewModel
{
    private readonly Defibrillator _defibrillator;
    private readonly IGpsManager _gpsManager;
    private readonly IMap _map;

    [Reactive] public OpeningImportance OpeningImportance { get; private set; } = OpeningImportance.Unknown;

    [Reactive] public string? Distance { get; private set; }

    [Reactive] public string? OpenHours { get; private set; } = "";

    public string? Description { get; }

    public ReactiveCommand<Unit,Unit> NavigateWithMap { get; }

    public ReactiveCommand<Unit, Unit> Disclaimer { get; }


    public DefibrillatorInfoViewModel(
        Defibrillator defibrillator,
        Location? myLocation,
        IGpsManager gpsManager,
        IMap map)
    {
        this._defibrillator = defibrillator;
        this._gpsManager = gpsManager;
        this._map = map;

        this.NavigateWithMap = ReactiveCommand.CreateFromTask(this.OpenMapAsync);
        this.Disclaimer =
            ReactiveCommand.CreateFromTask(() =>
                this.NavigationService.PushAsync<WebViewViewModel>(new WebViewViewModel(
                    InfoUrl.Defibrillator, true)));
        
        this.Title = this._defibrillator.SiteName;
        this.UpdateOpeningHours();
        // Without a known location the distance starts as an empty string until the first GPS
        // reading arrives.
        this.Distance = myLocation != null ? this.GetDistance(myLocation) : "";
        this.Description = GetDescription();
    }

    protected override void SetupReactiveSubscriptions(System.Reactive.Disposables.CompositeDisposable disposable)
    {
        base.SetupReactiveSubscriptions(disposable);
        this._gpsManager.WhenReading().WhereNotNull().ObserveOn(RxApp.MainThreadScheduler).Subscribe(loc =>
        {
            this.Distance = this.GetDistance(loc);
        }).DisposeWith(disposable);
        
        this.StartDefibrillatorUpdate().DisposeWith(disposable);
    }

    private async Task OpenMapAsync()
    {
        try
        {
            // A failure to launch the map app is logged as a warning and swallowed, so the command
            // does not fault.
            await this._map.OpenAsync(this._defibrillator.SiteLatitude, this._defibrillator.SiteLongitude,
                new MapLaunchOptions { Name = this._defibrillator.SiteName, NavigationMode = NavigationMode.Default });
        }
        catch (Exception ex)
        {
            this.Logger.LogWarning(ex, "Failed to open map for navigation.");
        }
    }

    private string GetDistance(Location myLocation)
    {
        var distKm =
            Location.CalculateDistance(myLocation, this._defibrillator.SiteLatitude,
                this._defibrillator.SiteLongitude, DistanceUnits.Kilometers);
        // Above 1 km the distance is shown in kilometres with one decimal, for example 2.345 →
        // "2.3". At or below 1 km it is shown in whole metres, for example 0.45 → "450", and
        // exactly 1.0 → "1000".
        if (distKm > 1)
        {
            return $"{distKm:F1} {this.Localization.DistanceInKm}";
        }

        var distM = distKm * 1000;
        return $"{distM:F0} {this.Localization.DistanceInMeter}";

    }

    private string GetDescription()
    {
        var sb = new System.Text.StringBuilder();
        // A floor number of zero or less is omitted. Floor 2 produces "2. " followed by the
        // localized floor label, and the site description is appended after a space.
        if (this._defibrillator.SiteFloorNumber > 0)
        {
            sb.Append(this._defibrillator.SiteFloorNumber).Append(". ").Append(this.Localization.DefibrillatorFloor);
        }

        if (string.IsNullOrEmpty(this._defibrillator.SiteDescription))
        {
            return sb.ToString();
        }

        if (sb.Length > 0)
        {
            sb.Append(" ");
        }

        sb.Append(this._defibrillator.SiteDescription);
        return sb.ToString();
    }

    private IDisposable StartDefibrillatorUpdate()
    {
        const int intervalMinutes = 15;

        // Computes the minutes already elapsed in the current 15-minute slot. At minute 37, 37/15
        // = 2.47, which keeps 0.47 and gives 7 minutes. The first tick is due in 900 − (seconds +
        // 7·60) seconds, so at 37:20 it fires after 460 s, at 45:00. Every later tick follows 15
        // minutes after the previous one.
        var minute = DateTime.Now.Minute;
        var minuteOffset = (float)minute / intervalMinutes;
        minuteOffset %= 1;
        minuteOffset *= intervalMinutes;
        var timer = Observable.Timer(TimeSpan.FromSeconds(intervalMinutes * 60 - (DateTime.Now.Second + minuteOffset * 60)),
            TimeSpan.FromMinutes(intervalMinutes));
        
        return timer.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
        {
            this.UpdateOpeningHours();
        });
    }

    private void UpdateOpeningHours()
    {
        var openingHours = this._defibrillator.GetOpeningHours(Localization);
        OpenHours = openingHours.TextValue;
        OpeningImportance = openingHours.OpeningImportance;
    }
}
