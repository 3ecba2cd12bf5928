namespace Priralin.Core.Services;

/// <summary>
/// WasCancel is true when the dialog was dismissed without choosing an action; Tag is then 0.
/// </summary>
public record DialogResult(bool WasCancel, int Tag);
