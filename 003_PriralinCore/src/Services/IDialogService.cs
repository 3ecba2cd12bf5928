namespace Priralin.Core.Services;

public interface IDialogService
{
    /// <summary>
    /// Completes when the user picks an action or dismisses the dialog.
    /// </summary>
    Task<DialogResult> ShowDialogAsync(DialogBuilder dialogBuilder);
}
