/*
 * Binds a notification view model to a single label. A new message fades the label out and back
 * in, the notification type picks the background color from a map filled at construction, and taps
 * on the label run the Info command. SetupReactiveSubscriptions passes ViewModel!, so ViewModel
 * must be set before it is called.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Priralin.Core.ViewModels.Main;
using Java.Lang;
using ReactiveUI;
using Action = System.Action;
using Color = Android.Graphics.Color;

namespace Priralin.Droid.Activities.Main;

public class NotificationViewHost : ReactiveViewHost<NotificationViewModel>
{
    private readonly TextView _textView;

    private NotificationType _notificationType;

    /// <summary>
    /// The background is redrawn only when the type actually changes.
    /// </summary>
    private NotificationType NotificationType
    {
        get => _notificationType;
        set
        {
            if (_notificationType == value)
            {
                return;
            }

            _notificationType = value;
            UpdateBackgroundColor(value);
        }
    }

    private string Message
    {
        get => _textView.Text ?? string.Empty;
        set
        {
            // Any fade still running is stopped first, so its end action cannot show an older text.
            _textView.ClearAnimation();

            if (_textView.Text == value)
            {
                // Full opacity is restored because a fade stopped midway can leave the same text
                // partly transparent.
                _textView.Alpha = 1.0f;
                return;
            }

            // With no current text, the new text appears at once without a fade.
            if (string.IsNullOrEmpty(Message))
            {
                _textView.Text = value;
                return;
            }

            // Fades out for 200 ms, swaps the text, then fades in for 200 ms, so a change takes
            // about 400 ms.
            _textView.Animate()!.Alpha(0.0f).SetDuration(200).WithEndAction(new Runnable(() =>
            {
                _textView.Text = value;
                _textView.Animate()!.Alpha(1.0f).SetDuration(200).Start();
            }))?.Start();
        }
    }

    private readonly Dictionary<NotificationType, Color> _colorsMap = new();

    public NotificationViewHost(Context context, View view)
    {
        View = view;
        _colorsMap[NotificationType.Info] = new Color(ContextCompat.GetColor(context, Resource.Color.notification_background_color_info));
        _colorsMap[NotificationType.Warning] = new Color(ContextCompat.GetColor(context, Resource.Color.notification_background_color_alert));
        _textView = view.FindViewById<TextView>(Resource.Id.textview_label)!;
        _textView.Text = "";
        // Auto-size text from 12 to 16 in steps of 2 (12, 14, 16); unit 2 is scaled pixels.
        TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(_textView,12, 16, 2, 2);
        // Paints the default type's color before any binding, because the setter skips a first
        // bound value equal to that default.
        UpdateBackgroundColor(_notificationType);
    }

    public void SetupReactiveSubscriptions(CompositeDisposable disp)
    {
        this.OneWayBind(ViewModel!, vm => vm!.Message, v => v.Message)
            .DisposeWith(disp);
        this.OneWayBind(ViewModel!, vm => vm!.Accessibility, v => v._textView.ContentDescription).DisposeWith(disp);
        this.OneWayBind(ViewModel!, vm => vm!.NotificationType, v => v.NotificationType).DisposeWith(disp);

        this.BindCommand(ViewModel!, vm => vm!.Info, v => v._textView).DisposeWith(disp);
    }

    private void UpdateBackgroundColor(NotificationType notificationType)
    {
        // The indexer throws for any type missing from the map; only Info and Warning are filled in.
        View!.SetBackgroundColor(_colorsMap[notificationType]);
    }
}
