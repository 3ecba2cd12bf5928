using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using Android.Content;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Essentials;
using Priralin.Core.ViewModels.Main;
using Priralin.Droid;
using Priralin.Droid.Activities;
using Priralin.Droid.Activities.Main;
using Priralin.Droid.Activities.Resources.Detail;
using Priralin.Droid.Activities.Settings;
using Priralin.Server;
using Splat;
using Splat.ModeDetection;
using Xunit;
using State = AndroidX.Lifecycle.Lifecycle.State;
using UiMode = Android.Content.Res.UiMode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Priralin.App.Tests;

/// <summary>
/// The user's jobs, driven on the Android stand-in as a person would, against the server replacement.
/// </summary>
public class AppTests : IAsyncLifetime
{
    private const string Phone = "+4791234567";
    private WebApplication _server = null!;
    private MainActivity _main = null!;

    // As on the phone: ReactiveUI must not switch to its test-runner schedulers (thread-static, inline).
    static AppTests() => ModeDetector.OverrideModeDetector(Mode.Run);

    private ServerState Server => _server.Services.GetRequiredService<ServerState>();

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls=http://127.0.0.1:0"]);
        await _server.StartAsync();
        // Urls holds the real port only after StartAsync has bound it, so the variable is set
        // afterwards.
        Environment.SetEnvironmentVariable("PRIRALIN_SERVER_URL", _server.Urls.First());
        // A Norwegian phone: the app asks the server for resources in the phone's language.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("nb-NO");
        AndroidHost.Reset();
        PhoneState.Reset();
        // New temp directories give each test empty app and phone storage.
        AndroidHost.DataDirectory = Directory.CreateTempSubdirectory("priralin-android").FullName;
        PhoneState.DataDirectory = Directory.CreateTempSubdirectory("priralin-phone").FullName;
        AndroidHost.StartApplication(() => new DroidNativeApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
        _main = AndroidHost.Launch<MainActivity>();
    }

    public async Task DisposeAsync()
    {
        // Reverse walks the back stack from the newest activity down, so each activity is
        // destroyed before the one under it.
        foreach (var activity in AndroidHost.BackStack.Reverse())
        {
            AndroidHost.MoveTo(activity, State.Destroyed);
        }

        await _server.DisposeAsync();
        // The night-mode and registration tests change these host settings, so they are put back
        // here.
        AndroidHost.Configuration.UiMode = UiMode.TypeNormal | UiMode.NightNo;
        AndroidHost.UnusedAppRestrictionsStatus = UnusedAppRestrictionsConstants.Api31;
    }

    /// <summary>
    /// A dialog's views win: the last dialog is searched first, and the current activity is
    /// searched only when there is no dialog or it has no view with that id.
    /// </summary>
    private static View? View(int id) =>
        AndroidHost.Dialogs.LastOrDefault()?.FindViewById(id) ?? AndroidHost.CurrentActivity!.FindViewById(id);

    private static string? Text(int id) => (View(id) as TextView)?.Text;

    /// <summary>
    /// The result of RunUntil is asserted, so a condition still false after 20 seconds fails the
    /// test instead of passing quietly.
    /// </summary>
    private static void Until(Func<bool> condition) => Assert.True(AndroidHost.RunUntil(condition, TimeSpan.FromSeconds(20)));

    /// <summary>
    /// Picks the newest dialog that is still showing, skipping dismissed ones left in the list.
    /// </summary>
    private static AlertDialog Dialog() => AndroidHost.Dialogs.OfType<AlertDialog>().Last(d => d.IsShowing);

    /// <summary>
    /// Depth-first search that looks through all children before testing the view itself, so a
    /// match in the first matching branch wins over its ancestors. A view that is not a ViewGroup
    /// skips the loop and only tests itself.
    /// </summary>
    private static View? Find(View view, Func<View, bool> match)
    {
        for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
        {
            if (Find(group.GetChildAt(i)!, match) is { } found)
            {
                return found;
            }
        }

        return match(view) ? view : null;
    }

    /// <summary>
    /// Only text views that are actually shown count, so the same text in hidden panels is ignored.
    /// </summary>
    private static View? Shown(string text) =>
        Find(AndroidHost.CurrentActivity!.Window.DecorView, v => v.IsShown && (v as TextView)?.Text == text);

    /// <summary>
    /// Reads a list straight from the server, so the tests compare the screen with the data the
    /// server serves.
    /// </summary>
    private async Task<JsonElement[]> ServerList(string path, string list) =>
        (await new HttpClient().GetFromJsonAsync<JsonElement>(_server.Urls.First() + path)).GetProperty(list).EnumerateArray().ToArray();

    private void Register()
    {
        // The number is typed without the country code; the registration the server stores is
        // expected to carry +47 (Phone).
        AndroidHost.RunOnMain(() => ((EditText)View(Resource.Id.phone_edit_text)!).Text = "91234567");
        AndroidHost.Tap(View(Resource.Id.save_button)!);
        // Registration finishes only once the SMS that the server puts in its outbox is received
        // on the phone, so the last outbox message is delivered through the host.
        Until(() => Server.Outbox.Length > 0);
        AndroidHost.ReceiveSms(Server.Outbox.Last().Message);
        // Done when the server holds a registration and the registration page is gone.
        Until(() => Server.Registrations.Length > 0 && View(Resource.Id.registration_page_container) == null);
    }

    private void RegisterWithFix()
    {
        Register();
        // A fix at Oslo with accuracy 5; the location panel's latitude view being shown proves
        // that the app received it.
        DeviceLocation.Set(59.91, 10.75, 5f);
        Until(() => View(Resource.Id.current_location_info_lat_text_view)?.IsShown == true);
    }

    [Fact]
    public void Registration_registers_the_phone_and_leaves_the_registration_panel()
    {
        Assert.True(View(Resource.Id.phone_edit_text)!.IsShown);
        AndroidHost.UnusedAppRestrictionsStatus = UnusedAppRestrictionsConstants.Disabled;

        Register();

        Assert.Equal(Phone, Server.Registrations.Single().Phone);
        Assert.NotNull(View(Resource.Id.current_location_info_lat_text_view));
        // Restrictions are off, so the app does not send the user to their settings.
        Assert.DoesNotContain(AndroidHost.StartedIntents, i => i.Action == IntentCompat.ActionManageUnusedAppRestrictions);
    }

    [Fact]
    public void Notification_banner_that_changes_and_changes_back_within_its_fade_shows_the_last_message()
    {
        var info = ReactiveUI.ReactiveCommand.Create(() => { });
        void Show(string message) => _main.ShowNotification(NotificationViewModel.CreateInfoNotification(message, null, info));
        AndroidHost.RunOnMain(() => Show("A"));
        AndroidHost.AdvanceClock(TimeSpan.FromSeconds(1));

        // Both changes happen in one main-thread pass, well inside the fade. The banner must end
        // on A, the last message, and not stay on B.
        AndroidHost.RunOnMain(() =>
        {
            Show("B");
            Show("A");
        });
        AndroidHost.AdvanceClock(TimeSpan.FromSeconds(1));

        Assert.Equal("A", Text(Resource.Id.textview_label));
    }

    [Fact]
    public void Permission_page_reads_more_then_gives_access_and_shows_the_phone_page()
    {
        // As a new install: location permission not granted yet.
        AndroidHost.MoveTo(_main, State.Destroyed);
        // Set after the old activity is destroyed, so the relaunched MainActivity starts without
        // location permission.
        PhoneState.PermissionsGrantedByDefault = false;
        _main = AndroidHost.Launch<MainActivity>();

        AndroidHost.Tap(View(Resource.Id.read_more_button)!);
        Until(() => AndroidHost.CurrentActivity is WebViewActivity);
        // Back must return to the same MainActivity instance, not a new one.
        AndroidHost.PressBack();
        Until(() => AndroidHost.CurrentActivity == _main);
        AndroidHost.Tap(View(Resource.Id.give_access_button)!);

        Until(() => View(Resource.Id.phone_edit_text)?.IsShown == true);
    }

    [Fact]
    public void In_night_mode_the_main_screen_starts_with_the_dark_map_and_its_call_buttons()
    {
        // The activity is destroyed before the UI mode changes, so the relaunch starts in night
        // mode from scratch.
        AndroidHost.MoveTo(_main, State.Destroyed);
        AndroidHost.Configuration.UiMode = UiMode.TypeNormal | UiMode.NightYes;

        _main = AndroidHost.Launch<MainActivity>();

        // The dark map shows as a map style that has been set, and fire_view is one of the call
        // buttons.
        Assert.NotNull(((MapView)Find(_main.Window.DecorView, v => v is MapView)!).Map.MapStyle);
        Assert.True(View(Resource.Id.fire_view)!.IsShown);
    }

    [Fact]
    public void Emergency_call_dials_113_and_sends_the_position()
    {
        // Registering with a fix gives the position sent to the server a phone and coordinates.
        RegisterWithFix();

        AndroidHost.Tap(View(Resource.Id.health_view)!);
        // The positive button confirms the call. The position reaches the server asynchronously,
        // hence the wait.
        AndroidHost.PressDialogButton(Dialog(), DialogButtonType.Positive);
        Until(() => Server.Positions.Length > 0);

        Assert.Contains(new PhoneAction(PhoneAction.Dial, "113"), PhoneState.Actions);
        var position = Server.Positions.Single();
        // The position carries the registered phone and the Oslo fix set in RegisterWithFix.
        Assert.Equal((Phone, 59.91, 10.75), (position.Phone, position.Latitude, position.Longitude));
    }

    [Fact]
    public async Task Defibrillators_show_on_the_map_and_open_their_info_panel()
    {
        var sites = await ServerList("/data/h113_hjertestarter.json", "hjerte");
        RegisterWithFix();
        var map = ((MapView)Find(_main.Window.DecorView, v => v is MapView)!).Map;
        // Markers are matched to sites by exact latitude and longitude, as read from the same
        // JSON.
        Android.Gms.Maps.Model.Marker? At(JsonElement site) => map.Markers.FirstOrDefault(m =>
            m.Position.Latitude == site.GetProperty("siteLatitude").GetDouble() && m.Position.Longitude == site.GetProperty("siteLongitude").GetDouble());

        // With an empty cache the map fetches after a 10 s wait on the wall clock (MapViewModel).
        Until(() => sites.All(s => At(s) != null));
        // The marker click runs on the main thread, as a real tap would.
        AndroidHost.RunOnMain(() => map.ClickMarker(At(sites[0])!));

        Until(() => Text(Resource.Id.defibrillator_info_name_text_view) == sites[0].GetProperty("siteName").GetString());
    }

    [Fact]
    public void Settings_change_the_coordinate_format_of_the_location_panel()
    {
        RegisterWithFix();
        // 59.91° is 59° plus 0.91 × 60 = 54.6 minutes, shown as N 59° 54.600' in the starting
        // format.
        Assert.Equal("N 59° 54.600'", Text(Resource.Id.current_location_info_lat_text_view));

        AndroidHost.ClickMenuItem(_main, Resource.Id.main_settings_menu_action);
        Until(() => AndroidHost.CurrentActivity is SettingsActivity);
        AndroidHost.Tap(View(Resource.Id.settings_coordinate_format_row)!);
        // The first format in the dialog is Desimalgrader (decimal degrees). Back on the main
        // screen, the same latitude must then read N 59.91000°.
        AndroidHost.Tap(Dialog().Items[0]);
        Until(() => Text(Resource.Id.settings_coordinate_format) == "Desimalgrader");
        AndroidHost.PressBack();

        Until(() => Text(Resource.Id.current_location_info_lat_text_view) == "N 59.91000°");
    }

    [Fact]
    public async Task Other_resources_list_the_groups_and_call_a_resource_with_a_map_action()
    {
        var groups = await ServerList("/api/h113_resources.php?language=nb", "groups");
        // Picks a resource with coordinates, for which a Kart (map) button is expected on its
        // page.
        var resource = groups[0].GetProperty("resources").EnumerateArray().First(r => r.TryGetProperty("lat", out _));
        Register();

        AndroidHost.Tap(View(Resource.Id.medical_center_view)!);
        Until(() => groups.All(g => Shown(g.GetProperty("name").GetString()!) != null));
        // The tap goes to the name's parent row, not to the text view itself.
        AndroidHost.Tap((View)Shown(resource.GetProperty("name").GetString()!)!.Parent!);
        Until(() => AndroidHost.CurrentActivity is ResourceActivity);
        Assert.NotNull(Shown("Kart"));
        AndroidHost.Tap(Shown("Ring")!);

        // Ring (call) must dial the resource's phone number exactly as the server lists it.
        Assert.Contains(new PhoneAction(PhoneAction.Dial, resource.GetProperty("phone").GetString()!), PhoneState.Actions);
    }

    [Fact]
    public void Consent_to_sms_from_the_warning_reaches_the_server()
    {
        Register();

        // After registering, the notification label holds the warning, and tapping it opens the
        // consent screen.
        AndroidHost.Tap(View(Resource.Id.textview_label)!);
        Until(() => AndroidHost.CurrentActivity is ConsentActivity);
        AndroidHost.Tap(View(Resource.Id.check_sms)!);
        AndroidHost.Tap(View(Resource.Id.button_ok)!);

        // Consent is sent asynchronously, so the test waits until the server's SMS set contains
        // the number.
        Until(() => Server.Consents.Sms.Contains(Phone));
    }

    [Fact]
    public void Consent_screen_reopened_shows_the_answer_and_withdrawing_reaches_the_server()
    {
        Register();
        AndroidHost.ClickMenuItem(_main, Resource.Id.main_settings_menu_action);
        Until(() => AndroidHost.CurrentActivity is SettingsActivity);
        AndroidHost.Tap(View(Resource.Id.settings_consent_row)!);
        Until(() => AndroidHost.CurrentActivity is ConsentActivity);
        AndroidHost.Tap(View(Resource.Id.check_sms)!);
        AndroidHost.Tap(View(Resource.Id.button_ok)!);
        // The settings row text changes only after the consent has been saved.
        Until(() => Server.Consents.Sms.Contains(Phone) && Text(Resource.Id.settings_consent) == "Du får informasjon på SMS eller e-post");

        AndroidHost.Tap(View(Resource.Id.settings_consent_row)!);
        Until(() => AndroidHost.CurrentActivity is ConsentActivity);
        // Reopened after an answer, the screen offers Lagre (save) and hides cancel. Unchecking
        // SMS and saving then withdraws the consent.
        Assert.Equal("Lagre", Text(Resource.Id.button_ok));
        Assert.False(View(Resource.Id.button_cancel)!.IsShown);
        AndroidHost.Tap(View(Resource.Id.check_sms)!);
        AndroidHost.Tap(View(Resource.Id.button_ok)!);

        // Withdrawal must empty the server's SMS consents and return to Settings.
        Until(() => Server.Consents.Sms.Length == 0 && AndroidHost.CurrentActivity is SettingsActivity);
    }
}
