// Stand-in for MAUI Essentials Clipboard and IClipboard (Android build): the text lands in
// Microsoft.Maui.Essentials.PhoneState.ClipboardText and is recorded as a PhoneAction.Clipboard.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel.DataTransfer;

public interface IClipboard
{
    Task SetTextAsync(string? text);
}

public static class Clipboard
{
    public static IClipboard Default { get; } = new ClipboardImplementation();
}

internal sealed class ClipboardImplementation : IClipboard
{
    public Task SetTextAsync(string? text)
    {
        PhoneState.ClipboardText = text;
        PhoneState.Record(PhoneAction.Clipboard, text ?? string.Empty);
        return Task.CompletedTask;
    }
}
