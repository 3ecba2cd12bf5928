/*
 * Shows short or long Android toasts from any thread, posting to the main looper when called off
 * it. Only the latest toast is tracked, through a weak reference. It is cancelled before a new one
 * is shown, so a new message replaces the previous one instead of queuing behind it.
 */
using System;
using Android.OS;
using Android.Widget;
using Priralin.Core.Services;
using Microsoft.Maui.ApplicationModel;
using AToast = Android.Widget.Toast;

namespace Priralin.Droid.Services;

public class ToastService : IToastService
{
    private readonly WeakReference<AToast?> _toast = new(null);

    public void ShowToast(string message, IToastService.Duration duration)
    {
        if (Looper.MyLooper() == Looper.MainLooper)
        {
            ShowToastInternal(message, ToNative(duration));
        }
        else
        {
            var handler = new Handler(Looper.MainLooper!);

            handler.Post(() => { ShowToastInternal(message, ToNative(duration)); });
        }
    }

    private void ShowToastInternal(string message, ToastLength toastLength)
    {
        var activity = Platform.CurrentActivity!;
        _toast.TryGetTarget(out var toast);
        DismissToast(toast);

        toast = AToast.MakeText(activity, message, toastLength);
        toast.Show();
        _toast.SetTarget(toast);
    }

    private static void DismissToast(AToast? toast)
    {
        if (toast == null)
            return;

        try
        {
            // A zero handle means the managed wrapper has lost its Java object, so Cancel is
            // skipped. Any other failure while cancelling is swallowed so the new toast still
            // shows.
            if (toast.Handle != IntPtr.Zero)
                toast.Cancel();
        }
        catch
        {
            // ignored
        }
    }

    private static ToastLength ToNative(IToastService.Duration duration)
    {
        return duration switch
        {
            IToastService.Duration.Short => ToastLength.Short,
            IToastService.Duration.Long => ToastLength.Long,
            _ => throw new NotSupportedException()
        };
    }
}
