using System.Text;

namespace Priralin.Core.Extensions;

public static class ResourceIconExtensions
{
    private const string Prefix = "ic_resource_";

    /// <summary>
    /// Maps a server icon id to the platform icon name: lower case, every character other than a
    /// letter or digit becomes '_', with the "ic_resource_" prefix, e.g. "Chat-Bubble" gives
    /// "ic_resource_chat_bubble". A blank id gives "ic_resource_default".
    /// </summary>
    public static string ToResourceIcon(this string? icon)
    {
        if (string.IsNullOrWhiteSpace(icon))
        {
            return Prefix + "default";
        }

        var name = new StringBuilder(Prefix.Length + icon.Length).Append(Prefix);
        foreach (var c in icon.Trim().ToLowerInvariant())
        {
            name.Append(char.IsAsciiLetterOrDigit(c) ? c : '_');
        }

        return name.ToString();
    }
}
