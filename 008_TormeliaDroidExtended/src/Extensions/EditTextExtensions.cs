/*
 * Exposes an edit text's text-changed event as an observable of its event arguments, attaching the
 * handler per subscription and detaching it on disposal.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using Android.Text;
    using Android.Widget;

    using System;
    using System.Reactive.Linq;

    public static class EditTextExtensions
    {
        public static IObservable<TextChangedEventArgs> WhenTextChanged(this EditText self)
            => Observable.FromEventPattern<TextChangedEventArgs>(
                x => self.TextChanged += x,
                x => self.TextChanged -= x).Select(x => x.EventArgs);
    }
}
