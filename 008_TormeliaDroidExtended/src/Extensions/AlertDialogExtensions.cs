/*
 * Wraps an AppCompat alert dialog's dismiss and cancel events as observables that emit Unit, so
 * callers can react to them without handling the event arguments.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;

    using AndroidX.AppCompat.App;

    public static class AlertDialogExtensions
    {
        /// <summary>
        /// A handler is attached for each subscription and detached when that subscription is
        /// disposed, so events raised before subscribing are not seen.
        /// </summary>
        public static IObservable<Unit> WhenDismissed(this AlertDialog self)
            => Observable.FromEventPattern(
                x => self.DismissEvent += x, 
                x => self.DismissEvent -= x).Select(_ => Unit.Default);


        public static IObservable<Unit> WhenCanceled(this AlertDialog self)
            => Observable.FromEventPattern(
                    x => self.CancelEvent += x,
                    x => self.CancelEvent -= x).Select(_ => Unit.Default);
    }
}
