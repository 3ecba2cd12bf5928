/*
 * Shows a Material alert dialog on the main thread and gives the caller a task that completes with
 * the user's choice. ShowDialogAsync posts the build to the main looper. CreateDialogInternal then
 * routes every action button, and the cancel and dismiss events, into one Close function that sets
 * the result once and then unsubscribes.
 */
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Google.Android.Material.Dialog;
using Priralin.Core.Services;
using Microsoft.Maui.ApplicationModel;
using Tormelia.Droid.Extended.Extensions;
using Task = System.Threading.Tasks.Task;

namespace Priralin.Droid.Services;

public class DialogService : IDialogService
{
    /// <summary>
    /// Handler bound to the main looper, so dialogs are built on the UI thread whichever thread
    /// calls ShowDialogAsync.
    /// </summary>
    private readonly Handler _handler = new(Looper.MainLooper!);

    public Task<DialogResult> ShowDialogAsync(DialogBuilder dialogBuilder)
    {
        var tcs = new TaskCompletionSource<DialogResult>();

        _handler.Post(() => { CreateDialogInternal(tcs, dialogBuilder); });

        return tcs.Task;
    }

    private static void CreateDialogInternal(TaskCompletionSource<DialogResult> tcs, DialogBuilder dialogBuilder)
    {
        var disp = new CompositeDisposable();
        var isSet = false;

        var builder = new MaterialAlertDialogBuilder(Platform.CurrentActivity!);
        if (!string.IsNullOrEmpty(dialogBuilder.Title))
            builder.SetTitle(dialogBuilder.Title);
        if (!string.IsNullOrEmpty(dialogBuilder.Message))
            builder.SetMessage(dialogBuilder.Message);

        AlertDialog? alertDialog = null;

        async void Close(DialogAction? dialogAction)
        {
            // Pressing a button also dismisses the dialog, so Close can run twice; this flag keeps
            // only the first call's result.
            if (isSet)
                return;

            isSet = true;
            if (alertDialog!.IsShowing)
            {
                alertDialog.Dismiss();
                await Task.Delay(100);
            }

            // A null action, from cancel or dismiss without a button press, gives
            // DialogResult(true, 0); a button gives DialogResult(false, Tag).
            tcs.TrySetResult(dialogAction == null
                ? new DialogResult(true, 0)
                : new DialogResult(false, dialogAction.Tag));


            disp.Dispose();
        }

        foreach (var button in dialogBuilder.Actions)
        {
            EventHandler<DialogClickEventArgs> onclick = (_, _) => Close(button);

            // The builder holds one button per slot, so two actions of the same type leave only
            // the last one. Every type other than Neutral and Cancel goes to the positive slot.
            switch (button.ActionType)
            {
                case DialogActionType.Neutral:
                    builder.SetNeutralButton(button.Text, onclick);
                    break;
                case DialogActionType.Cancel:
                    builder.SetNegativeButton(button.Text, onclick);
                    break;
                default:
                    builder.SetPositiveButton(button.Text, onclick);
                    break;
            }
        }

        alertDialog = builder.Show();

        alertDialog.WhenCanceled().Subscribe(
            _ => Close(null)
        ).DisposeWith(disp);

        alertDialog.WhenDismissed().Subscribe(
            _ => Close(null)).DisposeWith(disp);
    }
}
