// Stands in for the phone: starts the app on the Android stand-in (stubs/Android) the way Android does, then
// reads commands from the terminal and acts on the screen like a person would. Type "help" for the commands.
using System.Globalization;
using System.Net.Http.Json;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
using Microsoft.Maui.Essentials;
using Priralin.Droid;

var inv = CultureInfo.InvariantCulture;
if (args.Contains("--night"))
{
    // The phone's system setting: dark theme.
    AndroidHost.Configuration.UiMode = Android.Content.Res.UiMode.TypeNormal | Android.Content.Res.UiMode.NightYes;
}

AndroidHost.StartApplication(() => new DroidNativeApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
AndroidHost.Launch<Priralin.Droid.Activities.Main.MainActivity>();
var reported = 0;
Show();

while (Console.ReadLine() is { } line)
{
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }

    try
    {
        switch (words[0])
        {
            case "tap": AndroidHost.Tap(Find(words[1])); break;
            case "hold": AndroidHost.LongPress(Find(words[1])); break;
            case "type": ((EditText)Find(words[1])).Text = words.Length > 2 ? words[2] : ""; break;
            case "menu": AndroidHost.ClickMenuItem(AndroidHost.CurrentActivity!, Id(words[1])); break;
            case "back": AndroidHost.PressBack(); break;
            case "button": PressDialogButton(words[1]); break;
            case "choose": AndroidHost.Tap(AndroidHost.Dialogs.OfType<AndroidX.AppCompat.App.AlertDialog>().Last(d => d.IsShowing).Items[int.Parse(words[1], inv)]); break;
            case "gps": DeviceLocation.Set(double.Parse(words[1], inv), double.Parse(words[2].Split(' ')[0], inv), words[2].Contains(' ') ? float.Parse(words[2].Split(' ')[1], inv) : null); break;
            case "sms": await DeliverSmsAsync(); break;
            case "wait": AndroidHost.AdvanceClock(TimeSpan.FromSeconds(double.Parse(words[1], inv))); break;
            case "quit": return;
            default: Console.WriteLine("tap|hold ID, type ID TEXT, menu ID, back, button positive|negative|neutral, choose N, gps LAT LON [ACCURACY], sms, wait SECONDS, quit"); continue;
        }
    }
    catch (Exception e) when (e is not OutOfMemoryException)
    {
        Console.WriteLine($"! {e.Message}");
    }

    AndroidHost.RunUntil(() => false, TimeSpan.FromSeconds(1));
    Show();
}

// The screen: the top activity's visible views with an id or a text, its dialog, the last toast, and what the
// app handed to other apps since the last look.
void Show()
{
    var activity = AndroidHost.CurrentActivity;
    Console.WriteLine($"== {activity?.GetType().Name}");
    if (activity != null)
    {
        Print(activity.Window.DecorView, 1);
    }

    foreach (var dialog in AndroidHost.Dialogs.OfType<AndroidX.AppCompat.App.AlertDialog>().Where(d => d.IsShowing))
    {
        Console.WriteLine($"[dialog] {dialog.Title} {dialog.Message}");
    }

    if (AndroidHost.LastToast is { } toast)
    {
        Console.WriteLine($"[toast] {toast.Text}");
    }

    foreach (var action in PhoneState.Actions.Skip(reported))
    {
        Console.WriteLine($"[phone] {action.Kind}: {action.Value} {action.Extra}");
    }

    reported = PhoneState.Actions.Count;
    Console.Write("> ");
}

void Print(View view, int depth)
{
    if (view.Visibility != ViewStates.Visible)
    {
        return;
    }

    var name = view.Id > 0 ? view.Resources.GetResourceEntryName(view.Id) : null;
    var text = (view as TextView)?.Text;
    if (name != null || !string.IsNullOrEmpty(text))
    {
        var state = (view.Enabled ? "" : " disabled") + (view is CompoundButton { Checked: true } ? " checked" : "");
        Console.WriteLine($"{new string(' ', depth * 2)}{view.GetType().Name} {name} {text}{state}");
    }

    for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
    {
        Print(group.GetChildAt(i)!, depth + 1);
    }
}

int Id(string name) => AndroidHost.Application.Resources.GetIdentifier(name, "id", AndroidHost.PackageName);

View Find(string name)
{
    var dialog = AndroidHost.Dialogs.LastOrDefault(d => d.IsShowing);
    return dialog?.FindViewById(Id(name)) ?? AndroidHost.CurrentActivity!.FindViewById(Id(name))
        ?? throw new InvalidOperationException($"no view {name} on the screen");
}

void PressDialogButton(string which)
{
    var dialog = AndroidHost.Dialogs.OfType<AndroidX.AppCompat.App.AlertDialog>().Last(d => d.IsShowing);
    AndroidHost.PressDialogButton(dialog, Enum.Parse<DialogButtonType>(which, true));
}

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
