// Stands in for the phone: starts the app on the Android stand-in (stubs/Android) the way Android does, then
// reads commands from the terminal and acts on the screen like a person would. Type "help" for the commands.
// "--new" starts as a new install: no app data, location permission not yet granted; "--night" in night mode.
using System.Globalization;
using System.Net.Http.Json;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidStandIn;
using AndroidX.AppCompat.App;
using Google.Android.Material.FloatingActionButton;
using Microsoft.Maui.Essentials;
using Priralin.Droid;
using State = AndroidX.Lifecycle.Lifecycle.State;

var inv = CultureInfo.InvariantCulture;
if (args.Contains("--night"))
{
    // The phone's system setting: dark theme.
    AndroidHost.Configuration.UiMode = Android.Content.Res.UiMode.TypeNormal | Android.Content.Res.UiMode.NightYes;
}

PhoneState.DataDirectory = AndroidHost.DataDirectory;
if (args.Contains("--new"))
{
    if (Directory.Exists(AndroidHost.DataDirectory))
    {
        Directory.Delete(AndroidHost.DataDirectory, true);
    }

    PhoneState.PermissionsGrantedByDefault = false;
}

// The system's permission dialog: the person answers on the next line.
PhoneState.AnswerPermissionRequest = permission =>
{
    Console.Write($"[permission] {permission}: allow|deny\n> ");
    string? answer;
    while ((answer = Console.ReadLine()?.Trim()) is not (null or "allow" or "deny"))
    {
        Console.Write("allow|deny\n> ");
    }

    return answer == "allow";
};

AndroidHost.StartApplication(() => new DroidNativeApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
AndroidHost.Launch<Priralin.Droid.Activities.Main.MainActivity>();
var (reported, intents, toasts) = (0, 0, 0);
var views = new List<View>();
var markers = new List<Marker>();
GoogleMap? map = null;
Show();

while (Console.ReadLine() is { } line)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    double D(int i) => double.Parse(words[i], inv);
    try
    {
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "tap": AndroidHost.Tap(Clickable(Find(words[1]))); break;
            case "hold": AndroidHost.LongPress(Find(words[1])); break;
            case "type":
                var field = (EditText)Find(words[1]);
                AndroidHost.RunOnMain(() => field.Text = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "");
                break;
            case "menu": AndroidHost.ClickMenuItem(AndroidHost.CurrentActivity!, Id(words[1])); break;
            case "home": AndroidHost.PressHome(AndroidHost.CurrentActivity!); break;
            case "back": AndroidHost.PressBack(); break;
            case "button": AndroidHost.PressDialogButton(ShowingDialog(), Enum.Parse<DialogButtonType>(words[1], true)); break;
            case "choose" when AndroidHost.Popups.LastOrDefault() is { } popup: AndroidHost.ClickPopupItem(popup, popup.Menu.GetItem(int.Parse(words[1], inv)).ItemId); break;
            case "choose": AndroidHost.Tap(ShowingDialog().Items[int.Parse(words[1], inv)]); break;
            case "marker": AndroidHost.RunOnMain(() => map!.ClickMarker(markers[int.Parse(words[1], inv) - 1])); break;
            case "mapclick": AndroidHost.RunOnMain(() => map!.Click(map.CameraPosition.Target)); break;
            case "drag": AndroidHost.RunOnMain(() => map!.MoveByGesture(new LatLng(D(1), D(2)), words.Length > 3 ? (float)D(3) : map.CameraPosition.Zoom)); break;
            case "gps" when words[1] is "on" or "off": DeviceLocation.Enabled = words[1] == "on"; break;
            case "gps": DeviceLocation.Set(D(1), D(2), words.Length > 3 ? (float)D(3) : null); break;
            case "pause": AndroidHost.MoveTo(AndroidHost.CurrentActivity!, State.Created); break;
            case "resume": AndroidHost.MoveTo(AndroidHost.CurrentActivity!, State.Resumed); break;
            case "sms": await DeliverSmsAsync(); break;
            case "wait": AndroidHost.AdvanceClock(TimeSpan.FromSeconds(D(1))); break;
            case "sleep": AndroidHost.RunUntil(() => false, TimeSpan.FromSeconds(D(1))); break;
            case "quit": return;
            default:
                Console.WriteLine("tap|hold N|ID, type N|ID TEXT, menu ID, home, back, button positive|negative|neutral, choose N, marker N, mapclick, " +
                                  "drag LAT LON [ZOOM], gps LAT LON [ACCURACY], gps off|on, pause, resume, sms, wait SECONDS, sleep SECONDS, quit; " +
                                  "an empty line looks again");
                continue;
        }
    }
    catch (Exception e) when (e is not OutOfMemoryException)
    {
        Console.WriteLine($"! {e.Message}");
    }

    AndroidHost.RunUntil(() => false, TimeSpan.FromSeconds(1));
    Show();
}

// The screen: the top activity's toolbar and its visible views with an id or a text (numbered), its map, dialogs
// and popups, and since the last look the toasts and what the app handed to other apps or to the system.
void Show()
{
    (views, markers, map) = (new(), new(), null);
    var activity = AndroidHost.CurrentActivity;
    Console.WriteLine($"== {activity?.GetType().Name}");
    if (activity is AppCompatActivity { SupportActionBar.DisplayHomeAsUpEnabled: true } compat)
    {
        Console.WriteLine($"[toolbar] home: {compat.SupportActionBar.HomeActionContentDescription}");
    }

    foreach (var item in Items(activity == null ? null : AndroidHost.OptionsMenu(activity)).Where(i => i.IsVisible))
    {
        Console.WriteLine($"[toolbar] menu {Name(item.ItemId)}: {item.TitleFormatted}");
    }

    if (activity != null)
    {
        Print(activity.Window.DecorView, 1);
    }

    foreach (var dialog in AndroidHost.Dialogs.OfType<AlertDialog>().Where(d => d.IsShowing))
    {
        Console.WriteLine($"[dialog] {dialog.Title}");
        if (!string.IsNullOrEmpty(dialog.Message))
        {
            Console.WriteLine($"  {dialog.Message.ReplaceLineEndings(" / ")}");
        }

        if (dialog.View != null)
        {
            Print(dialog.View, 1);
        }

        for (var i = 0; i < dialog.Items.Count; i++)
        {
            Console.WriteLine($"  choose {i}: {dialog.Items[i].Text}{(dialog.Items[i].Checked ? " checked" : "")}");
        }

        foreach (var which in Enum.GetValues<DialogButtonType>().Reverse())
        {
            if (dialog.GetButton((int)which) is { } button)
            {
                Console.WriteLine($"  {which.ToString().ToLowerInvariant()}: {button.Text}{(button.Enabled ? "" : " disabled")}");
            }
        }
    }

    foreach (var popup in AndroidHost.Popups)
    {
        Console.WriteLine("[popup]");
        foreach (var (item, i) in Items(popup.Menu).Select((item, i) => (item, i)).Where(e => e.item.IsVisible))
        {
            Console.WriteLine($"  choose {i}: {item.TitleFormatted}");
        }
    }

    foreach (var toast in AndroidHost.Toasts.Skip(toasts))
    {
        Console.WriteLine($"[toast] {toast.Text}");
    }

    foreach (var action in PhoneState.Actions.Skip(reported))
    {
        Console.WriteLine($"[phone] {action.Kind}: {action.Value.ReplaceLineEndings(" / ")} {action.Extra}");
    }

    foreach (var intent in AndroidHost.StartedIntents.Skip(intents).Where(i => i.Component == null))
    {
        Console.WriteLine($"[system] {intent.Action} {intent.Data}");
    }

    (reported, intents, toasts) = (PhoneState.Actions.Count, AndroidHost.StartedIntents.Count, AndroidHost.Toasts.Count);
    Console.Write("> ");
}

void Print(View view, int depth)
{
    if (view.Visibility != ViewStates.Visible)
    {
        return;
    }

    var name = Name(view.Id);
    var text = (view as TextView)?.Text?.ReplaceLineEndings(" / ");
    if (name != null || !string.IsNullOrEmpty(text) || view is EditText)
    {
        views.Add(view);
        var state = (view.Enabled ? "" : " disabled") + (view is CompoundButton { Checked: true } ? " checked" : "")
                    + (view is FloatingActionButton { ImageTintList: { } tint } ? $" tint #{tint.DefaultColor:X8}" : "")
                    + (view is WebView { Url: { } url } ? $" url {url}" : "")
                    + (view is EditText { Hint: { Length: > 0 } hint } && string.IsNullOrEmpty(text) ? $" hint {hint}" : "");
        Console.WriteLine($"{new string(' ', depth * 2)}[{views.Count}] {string.Join(" ", new[] { view.GetType().Name, name, text }.Where(s => !string.IsNullOrEmpty(s)))}{state}");
    }

    if (view is MapView { Map: var shown })
    {
        PrintMap(shown, depth + 1);
    }

    for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
    {
        Print(group.GetChildAt(i)!, depth + 1);
    }
}

// The map as a person sees it: its type and camera, then each marker (a cluster shows its count on the icon; a
// defibrillator's icon gives its open state) and the open info window.
void PrintMap(GoogleMap shown, int depth)
{
    var indent = new string(' ', depth * 2);
    var camera = shown.CameraPosition;
    string[] types = ["none", "normal", "satellite", "terrain", "hybrid"];
    Console.WriteLine($"{indent}[map] {types[shown.MapType]}, camera {camera.Target.Latitude:F5},{camera.Target.Longitude:F5} zoom {camera.Zoom:F1}");
    map = shown;
    foreach (var marker in shown.Markers.Where(m => m.Visible))
    {
        markers.Add(marker);
        var icon = marker.Icon?.Bitmap is { } bitmap ? string.Join(" ", bitmap.Drawn) : marker.Icon?.Source ?? "pin";
        Console.WriteLine($"{indent}marker {markers.Count}: {marker.Position.Latitude:F5},{marker.Position.Longitude:F5} icon {icon}"
                          + (string.IsNullOrEmpty(marker.Title) ? "" : $" title {marker.Title}") + (marker.IsInfoWindowShown ? ", info window:" : ""));
        if (marker.IsInfoWindowShown && shown.InfoWindow is { } window)
        {
            Print(window, depth + 1);
        }
        else if (marker.IsInfoWindowShown)
        {
            Console.WriteLine($"{indent}  {marker.Title} {marker.Snippet}");
        }
    }
}

IEnumerable<IMenuItem> Items(IMenu? menu) => Enumerable.Range(0, menu?.Size() ?? 0).Select(i => menu!.GetItem(i));

string? Name(int id) => id > 0 ? AndroidHost.Application.Resources.GetResourceEntryName(id) : null;

int Id(string name) => AndroidHost.Application.Resources.GetIdentifier(name, "id", AndroidHost.PackageName);

// A view by its number on the screen, or by its id name (in the open dialog first).
View Find(string which)
{
    if (int.TryParse(which, inv, out var number))
    {
        return views.ElementAtOrDefault(number - 1) ?? throw new InvalidOperationException($"no view [{number}] on the screen");
    }

    var dialog = AndroidHost.Dialogs.LastOrDefault(d => d.IsShowing);
    return dialog?.FindViewById(Id(which)) ?? AndroidHost.CurrentActivity!.FindViewById(Id(which))
        ?? throw new InvalidOperationException($"no view {which} on the screen");
}

// A finger on a view that takes no taps itself taps its nearest parent that does.
View Clickable(View view) => !view.Clickable && view.Parent is View parent && Clickable(parent) is { Clickable: true } found ? found : view;

AlertDialog ShowingDialog() => AndroidHost.Dialogs.OfType<AlertDialog>().LastOrDefault(d => d.IsShowing) ?? throw new InvalidOperationException("no dialog on the screen");

// The SMS the server replacement sent to this phone's number is delivered to the app.
async Task DeliverSmsAsync()
{
    var server = Environment.GetEnvironmentVariable("PRIRALIN_SERVER_URL") ?? "http://localhost:5113/";
    using var client = new HttpClient { BaseAddress = new Uri(server) };
    Sms? last = null;
    for (var i = 0; i < 10 && last == null; i++)
    {
        last = (await client.GetFromJsonAsync<Sms[]>("sms/outbox"))?.LastOrDefault();
        AndroidHost.RunUntil(() => false, TimeSpan.FromSeconds(last == null ? 1 : 0));
    }

    if (last == null)
    {
        throw new InvalidOperationException("no SMS was sent");
    }

    Console.WriteLine($"[sms] to {last.To}: {last.Message}");
    AndroidHost.ReceiveSms(last.Message);
}

record Sms(string To, string Message);
