using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Priralin.Core.Models;

/// <summary>
/// Pairs the platform share sheet with the clipboard for copying or sharing a position.
/// </summary>
public class CopyShareConfiguration
{
    public CopyShareConfiguration(IShare share, IClipboard clipboard)
    {
        Share = share;
        Clipboard = clipboard;
    }

    public IShare Share { get; }

    public IClipboard Clipboard { get; }
}
