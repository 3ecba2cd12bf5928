/*
 * Drives the app's user tasks end to end. Each test starts a local HTTP server on a free port,
 * builds a fresh container pointed at it, and works through the view models. It then checks what
 * reached ServerState and what the phone recorded in PhoneState.Actions. InitializeAsync programs
 * the substitutes from TestApplication so that location permission is granted and every GPS
 * reading comes from _readings. xUnit creates a new instance per test, so each test gets its own
 * server, container and subject, and Until polls for work the view models finish on their own.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Essentials;
using NSubstitute;
using Priralin.Core.Dto;
using Priralin.Core.Localization;
using Priralin.Core.Models;
using Priralin.Core.Navigation;
using Priralin.Core.Services;
using Priralin.Core.ViewModels.Main;
using Priralin.Core.ViewModels.Main.Registration;
using Priralin.Core.ViewModels.Resources;
using Priralin.Core.ViewModels.Settings;
using Priralin.Gps;
using Priralin.Server;
using ReactiveUI;
using Xunit;

namespace Priralin.Tests;

/// <summary>
/// The user's jobs, driven through the core's view models as the app uses them, against the server
/// replacement and the phone stand-in.
/// </summary>
public class JobTests : IAsyncLifetime
{
    private const string Phone = "+4791234567";
    /// <summary>
    /// A Subject, so a test pushes a reading at the moment it chooses; a reading pushed before
    /// anything subscribes is not delivered to later subscribers.
    /// </summary>
    private readonly Subject<Location> _readings = new();
    private WebApplication _server = null!;
    private IServiceProvider _provider = null!;

    /// <summary>
    /// Resolved from the server's own container on each use, so it shows what the server has
    /// recorded so far.
    /// </summary>
    private ServerState Server => _server.Services.GetRequiredService<ServerState>();
    private AppState AppState => Get<AppState>();
    private T Get<T>() where T : notnull => _provider.GetRequiredService<T>();

    public async Task InitializeAsync()
    {
        // Port 0 lets the system choose a free port. The real address is known only after
        // StartAsync, from Urls, which is why the provider is built afterwards.
        _server = ServerApp.Create(["--urls=http://127.0.0.1:0"]);
        await _server.StartAsync();
        _provider = TestApplication.Start(_server.Urls.First());

        // The phone grants location, and the GPS reports what the test pushes into _readings.
        var permissions = Get<IRegistrationPermissions>();
        permissions.PermissionsStatus().Returns(new RegisterPermissionStatus(PermissionStatus.Granted));
        // Never emits, so the granted status above stays the only status the app sees.
        permissions.WhenStatusChanged.Returns(Observable.Never<RegisterPermissionStatus>());
        // Every GPS subscription receives exactly the readings the test pushes into _readings.
        Get<IGpsManager>().WhenReading().Returns(_readings);
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    private MainViewModel CreateMain()
    {
        var main = Get<MainViewModel>();
        // Resolving alone does not run OnCreateSetup, so it is called here before the test acts on
        // the model.
        main.OnCreateSetup();
        return main;
    }

    private static async Task Until(Func<bool> condition)
    {
        // Polls every 20 ms for up to 5000 ms. The final assert checks once more, so a condition
        // met during the last delay still passes, and one never met fails after about 5 s.
        for (var waited = 0; !condition() && waited < 5000; waited += 20)
            await Task.Delay(20);
        Assert.True(condition());
    }

    [Fact]
    public async Task Emergency_call_dials_113_and_sends_the_position_to_the_emergency_centre()
    {
        // Set before the call, so the position sent to the server carries this number.
        AppState.Phone = Phone;
        var main = CreateMain();
        main.UIDelegate = Substitute.For<IMainViewUIDelegate>();
        main.UIDelegate.DialogForPhoneRequired.Returns(true);
        Get<IDialogService>().ShowDialogAsync(Arg.Any<DialogBuilder>()).Returns(new DialogResult(false, 0));
        // Pushed before PlaceCall, so a reading is already there when the call needs a position;
        // Accuracy 8 comes back as the position's accuracy.
        _readings.OnNext(new Location(59.9139, 10.7522, DateTimeOffset.UtcNow) { Accuracy = 8 });

        await main.PlaceCall.Execute(EmergencyType.Amk113);

        Assert.Equal([new PhoneAction(PhoneAction.Dial, "113")], PhoneState.Actions);
        // Polled because the position can reach the server after PlaceCall has completed.
        await Until(() => Server.Positions.Length > 0);
        var position = Server.Positions.Single();
        Assert.Equal((Phone, (int)EmergencyType.Amk113, 8.0), (position.Phone, position.EmergencyType, position.Accuracy));
        Assert.Equal((59.9139, 10.7522), (Math.Round(position.Latitude, 4), Math.Round(position.Longitude, 4)));
    }

    [Fact]
    public async Task Registration_sends_an_sms_code_and_registers_the_phone_with_it()
    {
        Get<IApplicationLocalization>().YourCodeSmsMessage.Returns("Koden din er");
        var main = CreateMain();
        var registration = main.RegistrationViewModel!;
        var phonePage = Assert.IsType<PhonePageViewModel>(registration.CurrentPage);

        // Typed in spaced national form; the SMS goes to the normalized +4791234567, as RuleTests
        // shows for the same input.
        phonePage.Phone = "912 34 567";
        await phonePage.Save.Execute(phonePage.Phone);

        var sms = Server.Outbox.Single();
        Assert.Equal(Phone, sms.To);
        // The message is the localized text set above, followed by a space and a four-digit code.
        Assert.Matches("^Koden din er [0-9]{4}$", sms.Message);
        var codePage = Assert.IsType<VerificationCodePageViewModel>(registration.CurrentPage);

        // The last word of the SMS is the code, entered as the user would type it.
        codePage.Code = sms.Message.Split(' ').Last();
        await codePage.RegisterPhone.Execute(codePage.Code);

        Assert.Equal(Phone, Server.Registrations.Single().Phone);
        // Registering stores the phone but leaves consent NotSet, since the server reported no
        // earlier consent.
        Assert.Equal((Phone, ConsentAgreed.NotSet), (AppState.Phone, AppState.ConsentAgreed));
        Assert.Equal(MainUIState.Map, main.UIState);
    }

    [Fact]
    public async Task Consent_to_sms_and_email_reaches_the_server_and_the_app_state()
    {
        AppState.Phone = Phone;
        var consent = Get<ConsentViewModel>();

        consent.ConsentSMS = true;
        consent.ConsentEmail = true;
        consent.Email = "ola@example.no";
        // Execute yields true when both consents were registered.
        Assert.True(await consent.RegisterEmailSMS.Execute());

        Assert.Equal([Phone], Server.Consents.Sms);
        Assert.Equal(["ola@example.no"], Server.Consents.Email);
        Assert.Equal((true, true, ConsentAgreed.True), (AppState.ConsentSMS, AppState.ConsentEmail, AppState.ConsentAgreed));
        Assert.Equal("ola@example.no", AppState.Email);
        // Received(1) checks that the consent page was closed exactly once.
        await Get<INavigationService>().Received(1).PopAsync();
    }

    [Fact]
    public async Task First_consent_of_a_phone_the_server_marks_NA_registers_the_ticked_sms()
    {
        AppState.Phone = Phone;
        // Set before the view model is resolved, so its starting values reflect NA.
        AppState.ConsentAgreed = ConsentAgreed.NA;
        var consent = Get<ConsentViewModel>();

        // With NA the SMS box starts ticked without user input, and the command can run at once.
        Assert.True(consent.ConsentSMS);
        Assert.True(await consent.RegisterEmailSMS.CanExecute.FirstAsync());
        Assert.True(await consent.RegisterEmailSMS.Execute());

        Assert.Equal([Phone], Server.Consents.Sms);
        Assert.Equal((true, ConsentAgreed.True), (AppState.ConsentSMS, AppState.ConsentAgreed));
    }

    [Fact]
    public async Task Settings_change_the_coordinate_format_unless_cancelled_and_remove_the_phone()
    {
        AppState.Phone = Phone;
        var settings = Get<SettingsViewModel>();
        var dialogs = settings.SettingViewDelegate = Substitute.For<ISettingViewUIDelegate>();
        // Two queued returns: the first call gets DMS and every later call gets null, the
        // cancelled dialog, which must leave the format as it is.
        dialogs.ChangeCoordinateFormatAsync(default, default).ReturnsForAnyArgs(CoordinateFormat.DMS, (CoordinateFormat?)null);
        dialogs.RemoveNumberDialogAsync().Returns(true);

        await settings.ChangeCoordinateFormat.Execute(AppState.CoordinateFormat);
        Assert.Equal(CoordinateFormat.DMS, AppState.CoordinateFormat);
        await settings.ChangeCoordinateFormat.Execute(AppState.CoordinateFormat);
        Assert.Equal(CoordinateFormat.DMS, AppState.CoordinateFormat);

        // Runs after RemoveNumberDialogAsync returned true, and clears the stored phone.
        await settings.RemovePhone.Execute();
        Assert.Null(AppState.Phone);
    }

    [Fact]
    public async Task Map_fetches_the_defibrillators_and_the_next_map_shows_them_from_the_cache()
    {
        // With an empty cache, the map waits 10 s before it fetches, so the fetch is run here
        // directly.
        var map = Get<MainViewModel>().MapViewModel;
        // FetchData is non-public, so it is read by reflection; renaming or retyping it breaks
        // this at run time, not at compile time.
        var fetchData = (ReactiveCommand<bool, Defibrillator[]>)typeof(MapViewModel)
            .GetProperty("FetchData", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(map)!;

        await fetchData.Execute(true);
        // The first fetch also fills the cache that the next map reads.
        Assert.Equal(12, map.Defibrillators.Length);

        // A new main model from the same container, so its map finds the cache filled by the fetch
        // above.
        var next = CreateMain().MapViewModel;
        next.OnCreateSetup();
        await Until(() => next.Defibrillators.Length > 0);
        Assert.Equal(map.Defibrillators, next.Defibrillators);
    }

    [Fact]
    public async Task Resources_come_from_the_server_and_their_call_action_dials_the_resource()
    {
        var resources = Get<ResourcesViewModel>();

        resources.OnCreateSetup();
        await Until(() => resources.ResourceGroups.Length > 0);

        Assert.Equal(3, resources.ResourceGroups.Length);
        // The third item of the first group, the poison entry, whose phone quick action dials
        // 22591300.
        var poison = resources.ResourceGroups[0].Items[2];
        await poison.QuickActions.Single(a => a.Type == ResourceType.Phone).Open.Execute();
        Assert.Equal([new PhoneAction(PhoneAction.Dial, "22591300")], PhoneState.Actions);
    }

    [Fact]
    public async Task Current_position_is_shared_with_a_map_link_and_copied_to_the_clipboard()
    {
        var localization = Get<ICoordinateServiceLocalization>();
        localization.North.Returns("N");
        localization.East.Returns("Ø");
        Get<IApplicationLocalization>().ShareMyPosition.Returns("Del posisjonen min");
        var info = CreateMain().CurrentLocationInfoViewModel;
        info.OnCreateSetup();
        _readings.OnNext(new Location(59.9139, 10.7522, DateTimeOffset.UtcNow) { Accuracy = 8 });

        // The shared text is built from the description the panel computed from the reading above.
        await info.SharePosition.Execute(info.CurrentLocationDescription!);
        await info.CopyPosition.Execute(info.CurrentLocationDescription!);

        // Worked minutes: 0.9139 × 60 = 54.834 and 0.7522 × 60 = 45.132, with the North and East
        // texts set above.
        const string position = "N 59° 54.834'\nØ 10° 45.132'";
        // Order matters: the share action, with the text, a map link and the localized title,
        // comes first, then the clipboard copy.
        Assert.Equal([
            new PhoneAction(PhoneAction.Share, position + "\nhttps://www.google.com/maps/search/?api=1&query=59.9139,10.7522", "Del posisjonen min"),
            new PhoneAction(PhoneAction.Clipboard, position)
        ], PhoneState.Actions);
        // The copy shows one short toast.
        Get<IToastService>().Received(1).ShowToast(Arg.Any<string>(), IToastService.Duration.Short);
    }

    [Fact]
    public void Location_panel_stops_following_readings_once_destroyed()
    {
        var info = CreateMain().CurrentLocationInfoViewModel;
        info.OnCreateSetup();
        _readings.OnNext(new Location(59.9139, 10.7522, DateTimeOffset.UtcNow));
        var shown = info.CurrentLocationDescription;

        // Destroying removes the panel's subscription to readings, so the second reading must not
        // replace the description.
        info.OnDestroySetup();
        _readings.OnNext(new Location(60.39, 5.32, DateTimeOffset.UtcNow));

        // Same checks identity, so even an equal rebuilt description would fail.
        Assert.Same(shown, info.CurrentLocationDescription);
    }
}
