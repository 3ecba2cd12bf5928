/*
 * Groups an AppCompat popup menu's dismiss and item-click events into an events object whose
 * properties expose each event as an observable of its arguments. Each property builds a new
 * observable on every access, attaching a handler per subscription and detaching it on disposal.
 */
namespace Tormelia.Droid.Extended.Extensions
{
    using AndroidX.AppCompat.Widget;

    using System;
    using System.Reactive.Linq;

    public static class PopupMenuXExtensions
    {
        public static RxPopupMenuXEvents Events(this PopupMenu item) => new(item);

        public class RxPopupMenuXEvents
        {
            readonly PopupMenu _data;

            public RxPopupMenuXEvents(PopupMenu data) => _data = data;

            public IObservable<PopupMenu.DismissEventArgs> DismissEvent
                => Observable.FromEvent<EventHandler<PopupMenu.DismissEventArgs>, PopupMenu.DismissEventArgs>(
                    eventHandler => (sender, e) => eventHandler(e),
                    x => _data.DismissEvent += x,
                    x => _data.DismissEvent -= x);

            public IObservable<PopupMenu.MenuItemClickEventArgs> MenuItemClick
                => Observable.FromEvent<EventHandler<PopupMenu.MenuItemClickEventArgs>, PopupMenu.MenuItemClickEventArgs>(
                    eventHandler => (sender, e) => eventHandler(e),
                    x => _data.MenuItemClick += x,
                    x => _data.MenuItemClick -= x);
        }
    }
}
