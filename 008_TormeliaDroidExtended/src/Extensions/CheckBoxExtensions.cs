/*
 * Exposes a check box's checked-change event as an observable of its event arguments, attaching
 * the handler per subscription and detaching it on disposal.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using System;
    using System.Reactive.Linq;

    using Android.Widget;

    public static class CheckBoxExtensions
    {
        public static IObservable<CompoundButton.CheckedChangeEventArgs> WhenCheckedChanged(this CheckBox self)
            => Observable.FromEventPattern<CompoundButton.CheckedChangeEventArgs>(
                x => self.CheckedChange += x,
                x => self.CheckedChange -= x).Select(x => x.EventArgs);
    }
}
