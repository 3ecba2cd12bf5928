// Stand-in for MAUI Essentials Share, IShare and ShareTextRequest (Android build): sharing records a
// PhoneAction.Share with the text and the sheet title.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel.DataTransfer;

public interface IShare
{
    Task RequestAsync(ShareTextRequest request);
}

public static class Share
{
    public static IShare Default { get; } = new ShareImplementation();
}

public class ShareTextRequest
{
    public ShareTextRequest(string text, string title)
    {
        Text = text;
        Title = title;
    }

    public string? Text { get; set; }

    /// <summary>Title of the share sheet.</summary>
    public string? Title { get; set; }
}

internal sealed class ShareImplementation : IShare
{
    public Task RequestAsync(ShareTextRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        if (string.IsNullOrEmpty(request.Text))
            throw new ArgumentException("The share request must have text.", nameof(request));
        PhoneState.Record(PhoneAction.Share, request.Text, request.Title);
        return Task.CompletedTask;
    }
}
