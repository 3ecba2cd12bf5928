/*
 * Extends ReactiveUI's Android command binders so commands can bind to menu items. The registered
 * binder tracks the latest command parameter and enables or disables the item, dimming its icon,
 * from the command's can-execute observable. It runs the command on click only while the command
 * can execute, and collects all hooks in one composite disposable that is returned to the binding.
 */
namespace Tormelia.Droid.Extended.RxPlatformExtensions
{
    using Android.Views;

    using Java.Lang;

    using ReactiveUI;

    using Tormelia.Core.Extended.Extensions;

    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    internal class AndroidCommandBindersEx : AndroidCommandBinders
    {
        public AndroidCommandBindersEx()
        {
            // Registers for IMenuItem targets with affinity 8; the returned disposable unhooks the
            // click listener, the parameter subscription and the can-execute subscription.
            this.Register(typeof(IMenuItem), 8, (cmd, t, cp) =>
            {
                object latestParam = null;
                var subscriptions = new CompositeDisposable();

                // Feeds latestParam, which the initial can-execute check and every click read.
                cp.Subscribe(x => latestParam = x).DisposeWith(subscriptions);

                var canExecute = cmd.CanExecute(latestParam);
                var menuItem = (IMenuItem)t;

                void SetEnabled(IMenuItem item, bool enabled)
                {
                    item.SetEnabled(enabled);
                    if (item.Icon != null)
                    {
                        // A disabled item's icon is drawn at 125 of 255 alpha, about half visible,
                        // and is restored to full alpha when enabled.
                        item.Icon.Alpha = enabled ? 255 : 125;
                    }
                }

                SetEnabled(menuItem, canExecute);

                var listener = new MenuItemClickListener(() =>
                {
                    if (canExecute)
                    {
                        cmd.Execute(latestParam);
                    }
                });

                menuItem.SetOnMenuItemClickListener(listener);

                Disposable.Create(menuItem, m => m.SetOnMenuItemClickListener(null)).DisposeWith(subscriptions);

                // Keeps canExecute and the item's enabled state in step with the command; the
                // click listener reads this captured variable, so it sees each update.
                cmd.GetCanExecuteObservable(cp).Subscribe(x =>
                {
                    canExecute = x;
                    SetEnabled(menuItem, x); 
                }).DisposeWith(subscriptions);

                return subscriptions;
            });
        }

        class MenuItemClickListener : Java.Lang.Object, IMenuItemOnMenuItemClickListener
        {
            readonly Action _callback;

            public MenuItemClickListener(Action callback)
            {
                this._callback = callback;
            }

            public bool OnMenuItemClick(IMenuItem item)
            {
                this._callback();
                // Returning true marks the click as handled.
                return true;
            }
        }
    }
}
