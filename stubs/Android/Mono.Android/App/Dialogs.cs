// Stand-in for Android.App.Dialog, Android.Widget.Toast and the AppCompat dialog/popup types
// (AndroidX.AppCompat.App.AlertDialog, AndroidX.AppCompat.Widget.PopupMenu). They are objects the host can
// see while shown (AndroidStandIn.AndroidHost.Dialogs / Popups / Toasts) and act on: press a dialog button, cancel
// it, pick a popup item. As in Android, dismiss/cancel listeners run from the main looper, after the call.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android.Content
{
    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1,
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.App
{
    [Register("android/app/Dialog", DoNotGenerateAcw = true)]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private readonly Handler _handler = new(Looper.MainLooper);
        private bool _created;

        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        public event EventHandler? ShowEvent;

        public event EventHandler? DismissEvent;

        public event EventHandler? CancelEvent;

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        /// <summary>Not Android API: whether back or an outside tap may cancel it.</summary>
        internal bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// This stub ignores the flag, so Cancelable alone decides. In Android, true makes a touch
        /// outside the window cancel the dialog and also makes it cancelable.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>
        /// This stub adds the view next to any earlier content, whereas Android's setContentView
        /// replaces what the window held.
        /// </summary>
        public void SetContentView(View view) => Window.Content.AddView(view);

        public void SetContentView(int layoutResId) => LayoutInflater.From(Context).Inflate(layoutResId, Window.Content, true);

        public View? FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T? FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public void Create()
        {
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
        }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }

            Create();
            IsShowing = true;
            AndroidHost.Shown(this);
            _handler.Post(() => ShowEvent?.Invoke(this, EventArgs.Empty));
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }

            IsShowing = false;
            AndroidHost.Gone(this);
            _handler.Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }

        public virtual void Cancel()
        {
            if (!IsShowing)
            {
                return;
            }

            _handler.Post(() => CancelEvent?.Invoke(this, EventArgs.Empty));
            Dismiss();
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    [Register("android/widget/Toast", DoNotGenerateAcw = true)]
    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) => Context = context;

        public Context Context { get; }

        public ToastLength Duration { get; set; }

        /// <summary>Not Android API: the text shown.</summary>
        public string? Text { get; private set; }

        /// <summary>Not Android API: whether Cancel was called.</summary>
        public bool IsCancelled { get; private set; }

        public static Toast MakeText(Context context, string? text, ToastLength duration)
            => new(context) { Text = text, Duration = duration };

        public static Toast MakeText(Context context, int resId, ToastLength duration)
            => MakeText(context, context.Resources.GetString(resId), duration);

        public void SetText(string? text) => Text = text;

        public void SetText(int resId) => Text = Context.Resources.GetString(resId);

        public virtual void Show() => AndroidHost.Shown(this);

        public virtual void Cancel() => IsCancelled = true;
    }
}

namespace AndroidX.AppCompat.App
{
    [Register("androidx/appcompat/app/AppCompatDialog", DoNotGenerateAcw = true)]
    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }
    }

    [Register("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
    public class AlertDialog : AppCompatDialog
    {
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs>? Handler)> _buttons = new();
        private readonly Dictionary<int, Button> _buttonViews = new();

        protected AlertDialog(Context context) : base(context)
        {
        }

        /// <summary>Not Android API: the title and message shown.</summary>
        public string? Title { get; private set; }

        public string? Message { get; private set; }

        /// <summary>Not Android API: the custom content view, if any.</summary>
        public View? View { get; private set; }

        public void SetTitle(string? title) => Title = title;

        public void SetMessage(string? message) => Message = message;

        public Button? GetButton(int whichButton) => _buttonViews.GetValueOrDefault(whichButton);

        /// <summary>Not Android API: the rows of a single-choice list, in order.</summary>
        public List<RadioButton> Items { get; } = new();

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (View != null)
            {
                SetContentView(View);
            }

            foreach (var (which, (text, handler)) in _buttons)
            {
                var button = new Button(Context) { Text = text };
                button.Click += (_, _) =>
                {
                    handler?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                _buttonViews[which] = button;
                Window.Content.AddView(button);
            }

            foreach (var item in Items)
            {
                Window.Content.AddView(item);
            }
        }

        [Register("androidx/appcompat/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                Context = context;
                _dialog = new AlertDialog(context);
            }

            public Context Context { get; }

            public virtual Builder SetTitle(string? title)
            {
                _dialog.Title = title;
                return this;
            }

            public virtual Builder SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

            public virtual Builder SetMessage(string? message)
            {
                _dialog.Message = message;
                return this;
            }

            public virtual Builder SetMessage(int messageId) => SetMessage(Context.Resources.GetString(messageId));

            public virtual Builder SetView(View? view)
            {
                _dialog.View = view;
                return this;
            }

            public virtual Builder SetView(int layoutResId) => SetView(LayoutInflater.From(Context).Inflate(layoutResId, null));

            public virtual Builder SetCancelable(bool cancelable)
            {
                _dialog.SetCancelable(cancelable);
                return this;
            }

            public virtual Builder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Positive, text, handler);

            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Positive, Context.Resources.GetString(textId), handler);

            public virtual Builder SetNegativeButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Negative, text, handler);

            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Negative, Context.Resources.GetString(textId), handler);

            public virtual Builder SetNeutralButton(string? text, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Neutral, text, handler);

            public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs>? handler) => Button(DialogButtonType.Neutral, Context.Resources.GetString(textId), handler);

            public virtual Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs>? handler)
            {
                for (var i = 0; i < items.Length; i++)
                {
                    var which = i;
                    var row = new RadioButton(Context) { Text = items[i], Checked = i == checkedItem };
                    row.Click += (_, _) => handler?.Invoke(_dialog, new DialogClickEventArgs(which));
                    _dialog.Items.Add(row);
                }

                return this;
            }

            /// <summary>
            /// This stub always returns the one dialog the builder holds, so a second Create or
            /// Show gives back the same instance. Buttons or items set after the first Create get
            /// no views, because Dialog.Create runs OnCreate only once. AppCompat's builder builds
            /// a new AlertDialog on each call.
            /// </summary>
            public virtual AlertDialog Create()
            {
                _dialog.Create();
                return _dialog;
            }

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }

            private Builder Button(DialogButtonType which, string? text, EventHandler<DialogClickEventArgs>? handler)
            {
                _dialog._buttons[(int)which] = (text ?? string.Empty, handler);
                return this;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Register("androidx/appcompat/widget/PopupMenu", DoNotGenerateAcw = true)]
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Menu _menu;

        public PopupMenu(Context context, View anchor) : this(context, anchor, (int)GravityFlags.NoGravity)
        {
        }

        public PopupMenu(Context context, View anchor, int gravity)
        {
            Context = context;
            Anchor = anchor;
            Gravity = gravity;
            _menu = new Menu(context);
        }

        public event EventHandler<DismissEventArgs>? DismissEvent;

        public event EventHandler<MenuItemClickEventArgs>? MenuItemClick;

        public Context Context { get; }

        /// <summary>Not Android API: the view it is anchored to.</summary>
        public View Anchor { get; }

        public int Gravity { get; set; }

        public IMenu Menu => _menu;

        public MenuInflater MenuInflater => new(Context);

        /// <summary>Not Android API: whether it is showing.</summary>
        public bool IsShowing { get; private set; }

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, _menu);

        public void Show()
        {
            IsShowing = true;
            AndroidHost.Shown(this);
        }

        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }

            IsShowing = false;
            AndroidHost.Gone(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        /// <summary>Not Android API: a tap on an item; the click is reported, then the popup closes.</summary>
        internal bool PerformItemClick(int itemId)
        {
            var item = _menu.FindItem(itemId) as MenuItem ?? throw new InvalidOperationException($"The popup has no item 0x{itemId:x}");
            var handled = item.Invoke(i =>
            {
                var args = new MenuItemClickEventArgs(true, i);
                MenuItemClick?.Invoke(this, args);
                return MenuItemClick != null && args.Handled;
            });
            Dismiss();
            return handled;
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) => Menu = menu;

            public PopupMenu Menu { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }
    }
}
