/*
 * Holds one notification's type, optional accessibility text and optional info command, plus a
 * Message that rotates through several strings when more than one is given. The factories wrap a
 * single string in a one-element array, so every notification goes through the same constructor.
 * Dispose stops the rotation timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Priralin.Core.ViewModels.Main;

public sealed class NotificationViewModel : BaseViewModel, IDisposable {
    private readonly IDisposable _disposable;
    private int _currentIndex;

    private NotificationViewModel(NotificationType notificationType, IReadOnlyList<string> messages, string? accessibility, ReactiveCommand<Unit, Unit>? info) {
        // LINQ First throws on an empty list, so at least one message is required.
        Message = messages.First();
        Accessibility = accessibility;
        NotificationType = notificationType;
        Info = info;
        if (messages.Count > 1) {
            // The timer ticks on the task pool, but ObserveOn moves each Message change onto the
            // main thread. With three messages, ticks at 2 s, 4 s and 6 s show indices 1, 2 and 0.
            _disposable = Observable.Interval(TimeSpan.FromSeconds(2), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => {
                    _currentIndex++;
                    Message = messages[_currentIndex % messages.Count];
                });
        } else {
            // With a single message no timer runs, and Dispose has nothing to stop.
            _disposable = Disposable.Empty;
        }
    }

    public static NotificationViewModel CreateInfoNotification(string message, string? accessibility = null, ReactiveCommand<Unit, Unit>? info = null) {
        return new NotificationViewModel(NotificationType.Info, new[] { message }, accessibility, info);
    }

    public static NotificationViewModel CreateInfoNotification(string[] messages, string? accessibility = null, ReactiveCommand<Unit, Unit>? info = null) {
        return new NotificationViewModel(NotificationType.Info, messages, accessibility, info);
    }

    public static NotificationViewModel CreateWarningNotification(string message, string? accessibility = null, ReactiveCommand<Unit, Unit>? info = null) {
        return new NotificationViewModel(NotificationType.Warning, new[] { message }, accessibility, info);
    }

    public static NotificationViewModel CreateWarningNotification(string[] messages, string? accessibility = null, ReactiveCommand<Unit, Unit>? info = null) {
        return new NotificationViewModel(NotificationType.Warning, messages, accessibility, info);
    }

    public ReactiveCommand<Unit, Unit>? Info { get; }

    [Reactive]
    public string Message { get; private set; }

    public string? Accessibility { get; }
    public NotificationType NotificationType { get; }

    public void Dispose() {
        _disposable.Dispose();
    }
}
