namespace Tormelia.Droid.Extended.Extensions
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;

    using Android.Views;

    public static class ViewExtensions
    {
        /// <summary>
        /// Emits on each click; the handler stays attached only while subscribed.
        /// </summary>
        public static IObservable<Unit> WhenClick(this View self)
            => Observable.FromEventPattern(
                x => self.Click += x,
                x => self.Click -= x).Select(_ => Unit.Default);

        /// <summary>
        /// Emits on each long click, which counts as handled.
        /// </summary>
        public static IObservable<Unit> WhenLongClick(this View self)
            => Observable.FromEventPattern<View.LongClickEventArgs>(
                x => self.LongClick += x,
                x => self.LongClick -= x).Select(_ => Unit.Default);
    }
}
