/*
 * Checks the core's startup, stored app state, geography, coordinate text and change notification,
 * without a server. Each test that needs services calls TestApplication.Start first. That call
 * resets PhoneState and gives it a new temporary folder, so preferences written by one test do not
 * carry into the next. The migration test reads old preference keys through newly created
 * AppStateManager instances, so loading and migrating happen when a manager is constructed.
 */
using System.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using NSubstitute;
using Priralin.Core;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.ViewModels.Main;
using Priralin.Core.ViewModels.Resources;
using Priralin.Core.ViewModels.Settings;
using Xunit;

namespace Priralin.Tests;

public class CoreTests
{
    [Fact]
    public void Startup_builds_the_provider_that_resolves_the_view_models()
    {
        var provider = TestApplication.Start();

        Assert.NotNull(provider.GetRequiredService<MainViewModel>());
        Assert.NotNull(provider.GetRequiredService<SettingsViewModel>());
        Assert.NotNull(provider.GetRequiredService<ConsentViewModel>());
        Assert.NotNull(provider.GetRequiredService<ResourcesViewModel>());
        // The AppState singleton must be the very object the manager holds, so an edit made
        // through either is seen by both.
        Assert.Same(provider.GetRequiredService<AppStateManager>().State, provider.GetRequiredService<AppState>());
    }

    [Fact]
    public void AppStateManager_saves_each_change_and_loads_it_back()
    {
        var provider = TestApplication.Start();
        var state = provider.GetRequiredService<AppState>();

        state.Phone = "+4791234567";
        state.MapType = MapType.Satellite;

        // No save call is made, so this passes only if the manager writes the state under
        // app_state when a property changes.
        Assert.Contains("+4791234567", Preferences.Default.Get("app_state", ""));
        // ActivatorUtilities builds a second manager outside the container, so its state comes
        // from preferences rather than from the singleton.
        var loaded = ActivatorUtilities.CreateInstance<AppStateManager>(provider).State;
        Assert.True(AppStateEqualityComparer.Instance.Equals(state, loaded));
    }

    [Fact]
    public void AppStateManager_migrates_the_older_preference_stores_once()
    {
        var provider = TestApplication.Start();
        // Old keys in the credentials store, written after Start so that only the manager created
        // below can find and migrate them.
        Preferences.Default.Set("phone_number", "+4799999999", "credentials");
        Preferences.Default.Set("format", (int)CoordinateFormat.DMS, "credentials");
        Preferences.Default.Set("is_satellite_map_type", true, "credentials");

        var v4 = ActivatorUtilities.CreateInstance<AppStateManager>(provider).State;

        Assert.Equal("+4799999999", v4.Phone);
        Assert.Equal(CoordinateFormat.DMS, v4.CoordinateFormat);
        Assert.Equal(MapType.Satellite, v4.MapType);
        // The old key is removed once it is read, so a later manager does not migrate it again.
        Assert.False(Preferences.Default.ContainsKey("phone_number", "credentials"));

        // Restarts with a fresh folder, so the second old layout is migrated on its own, without
        // the first one's values.
        provider = TestApplication.Start();
        Preferences.Default.Set("pref_key_nrdb_validated", true);
        Preferences.Default.Set("pref_key_nrdb_number", "+4798888888");
        Preferences.Default.Set("pref_key_spam_accept", true);

        var v35 = ActivatorUtilities.CreateInstance<AppStateManager>(provider).State;

        Assert.Equal("+4798888888", v35.Phone);
        Assert.True(v35.ConsentSMS);
        Assert.Equal(ConsentAgreed.True, v35.ConsentAgreed);
        Assert.False(Preferences.Default.ContainsKey("pref_key_nrdb_validated"));
        // A third manager, created after the old keys are gone, still reads the phone, so the
        // migrated value was saved in the new form.
        Assert.Equal("+4798888888", ActivatorUtilities.CreateInstance<AppStateManager>(provider).State.Phone);
    }

    [Fact]
    public async Task GeoBoundaryService_tells_Oslo_and_Longyearbyen_from_Stockholm()
    {
        Assert.True(await GeoBoundaryService.IsLocationInsideNorwayAsync(59.9139, 10.7522));
        Assert.True(await GeoBoundaryService.IsLocationInsideNorwayAsync(78.22, 15.63));
        // Stockholm lies at nearly Oslo's latitude but east of the border, and Longyearbyen checks
        // that Svalbard counts as inside.
        Assert.False(await GeoBoundaryService.IsLocationInsideNorwayAsync(59.3293, 18.0686));
    }

    [Fact]
    public void CoordinateService_formats_DD_DDM_and_DMS()
    {
        var localization = Substitute.For<ICoordinateServiceLocalization>();
        localization.North.Returns("Nord");
        localization.West.Returns("Vest");
        var service = new CoordinateService(localization);

        // Worked numbers: 59.913868 is 59.91387 in DD; 0.913868 × 60 = 54.83208, so 54.832 minutes
        // in DDM; 0.83208 × 60 = 49.92, so 49.9 seconds in DMS. The negative longitude takes the
        // West text and its absolute value, 10.5, which gives 30 minutes and 00.0 seconds.
        var dd = service.GetFormattedCoordinateDescription(CoordinateFormat.DD, 59.913868, -10.5);
        var ddm = service.GetFormattedCoordinateDescription(CoordinateFormat.DDM, 59.913868, -10.5);
        var dms = service.GetFormattedCoordinateDescription(CoordinateFormat.DMS, 59.913868, -10.5);

        Assert.Equal(("N 59.91387°", "V 10.50000°"), (dd.LatitudeDescription, dd.LongitudeDescription));
        Assert.Equal(("N 59° 54.832'", "V 10° 30.000'"), (ddm.LatitudeDescription, ddm.LongitudeDescription));
        Assert.Equal(("N 59° 54' 49.9\"", "V 10° 30' 00.0\""), (dms.LatitudeDescription, dms.LongitudeDescription));
    }

    [Fact]
    public void Reactive_properties_notify_and_observable_properties_follow()
    {
        var viewModel = new EmergencyNumbersViewModel(EmergencyNumbers.Norway);
        var changed = new List<string?>();
        ((INotifyPropertyChanged)viewModel).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        viewModel.FireNumber = "999";
        // Setting the same value again must raise no further notification.
        viewModel.FireNumber = "999";

        // FireNumberChanged is raised right after FireNumber, as the observable property that
        // follows it.
        Assert.Equal(new[] { "FireNumber", "FireNumberChanged" }, changed);
        Assert.True(viewModel.FireNumberChanged);
    }
}
