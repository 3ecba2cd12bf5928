// Stand-in for MAUI Essentials Email, IEmail and EmailMessage (Android build): composing records a
// PhoneAction.Email with the message as a mailto: URI.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.ApplicationModel.Communication;

public interface IEmail
{
    Task ComposeAsync(EmailMessage message);
}

public static class Email
{
    public static IEmail Default { get; } = new EmailImplementation();
}

public class EmailMessage
{
    public EmailMessage(string subject, string body, params string[] to)
    {
        Subject = subject;
        Body = body;
        To = to?.ToList() ?? new List<string>();
    }

    public string? Subject { get; set; }
    public string? Body { get; set; }
    public List<string> To { get; set; }
}

internal sealed class EmailImplementation : IEmail
{
    /// <summary>
    /// Unlike MAUI, which throws FeatureNotSupportedException where composing is unsupported, this
    /// stub runs no support check and only records.
    /// </summary>
    public Task ComposeAsync(EmailMessage message)
    {
        ArgumentNullException.ThrowIfNull(message);
        var to = string.Join(",", message.To ?? new List<string>());
        var uri = $"mailto:{to}?subject={Uri.EscapeDataString(message.Subject ?? "")}&body={Uri.EscapeDataString(message.Body ?? "")}";
        PhoneState.Record(PhoneAction.Email, uri);
        return Task.CompletedTask;
    }
}
