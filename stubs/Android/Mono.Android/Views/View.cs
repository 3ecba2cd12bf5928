// Stand-in for Android.Views.View and ViewGroup. A view keeps its state (id, visibility, enabled, alpha,
// content description, padding, background, children) and raises Click/LongClick when something acts on it
// (PerformClick/PerformLongClick, or AndroidStandIn.AndroidHost.Tap). State changes are also reported through
// INotifyPropertyChanged so ReactiveUI bindings can observe views. Measuring is size arithmetic only (a view
// wants its padding plus its content or background size); there is no layout pass or rendering beyond what
// Draw paints into a Canvas.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent? Parent { get; }

        void RequestLayout();
    }

    public class InflateException : Android.Util.AndroidRuntimeException
    {
        public InflateException(string? message) : base(message)
        {
        }
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public class View : Java.Lang.Object, INotifyPropertyChanged
    {
        public const int NoId = -1;

        private ViewStates _visibility;
        private bool _enabled = true;
        private float _alpha = 1f;
        private string? _contentDescription;
        private bool _clickable;
        private bool _longClickable;
        private IOnClickListener? _onClick;
        private IOnLongClickListener? _onLongClick;
        private ViewGroup.LayoutParams? _layoutParameters;
        private Drawable? _background;

        public View(Context? context) : this(context, null)
        {
        }

        public View(Context? context, IAttributeSet? attrs) : this(context, attrs, 0)
        {
        }

        public View(Context? context, IAttributeSet? attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        /// <summary>
        /// This stub ignores defStyleAttr and defStyleRes, and any style attribute in the XML,
        /// whereas Android applies default and named styles beneath the element's own attributes.
        /// </summary>
        public View(Context? context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) => Construct(context, attrs);

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Context = null!;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public Context Context { get; private set; }

        /// <summary>Not Android API: the work of View's constructor, also run when a bound view is made through JNI.</summary>
        internal void Construct(Context? context, IAttributeSet? attrs)
        {
            Context = context!;
            if (attrs is XmlAttributeSet xml)
            {
                ApplyAttributes(xml);
            }
        }

        public Resources Resources => Context.Resources;

        public int Id { get; set; } = NoId;

        public Java.Lang.Object? Tag { get; set; }

        public IViewParent? Parent { get; internal set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }

                return view;
            }
        }

        public ViewStates Visibility
        {
            get => _visibility;
            set => Set(ref _visibility, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        public float Alpha
        {
            get => _alpha;
            set => Set(ref _alpha, value);
        }

        public string? ContentDescription
        {
            get => _contentDescription;
            set => Set(ref _contentDescription, value);
        }

        public bool Clickable
        {
            get => _clickable;
            set => Set(ref _clickable, value);
        }

        public bool LongClickable
        {
            get => _longClickable;
            set => Set(ref _longClickable, value);
        }

        public bool Focusable { get; set; }

        public bool Selected { get; set; }

        public bool IsFocused { get; private set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool ScrollbarFadingEnabled { get; set; } = true;

        public bool VerticalFadingEdgeEnabled { get; set; }

        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        /// <summary>Visible itself and every parent up to a window.</summary>
        public bool IsShown
        {
            get
            {
                View? view = this;
                while (view != null)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }

                    if (view.Parent == null)
                    {
                        return view.AttachedWindow != null;
                    }

                    view = view.Parent as View;
                }

                return false;
            }
        }

        public bool IsAttachedToWindow => RootView.AttachedWindow != null;

        /// <summary>Not Android API: the window whose decor view this is (set on the root only).</summary>
        internal Window? AttachedWindow { get; set; }

        public IBinder? WindowToken => RootView.AttachedWindow?.Token;

        public ViewGroup.LayoutParams? LayoutParameters
        {
            get => _layoutParameters;
            set
            {
                _layoutParameters = value ?? throw new Java.Lang.NullPointerException("Layout parameters cannot be null");
                RequestLayout();
            }
        }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public Drawable? Background
        {
            get => _background;
            set => Set(ref _background, value);
        }

        public ColorStateList? BackgroundTintList { get; set; }

        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid);

        public void SetBackgroundDrawable(Drawable? background) => Background = background;

        public View? FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        public T? FindViewById<T>(int id) where T : View
        {
            var view = FindViewById(id);
            return view == null ? null : view as T ?? throw new InvalidCastException($"View 0x{id:x} is a {view.GetType().FullName}, not a {typeof(T).FullName}");
        }

        /// <summary>
        /// A null tag reaches tag.Equals and throws NullReferenceException in this stub, whereas
        /// Android's findViewWithTag returns null for a null tag.
        /// </summary>
        public View? FindViewWithTag(Java.Lang.Object tag) => FindViewWithTagTraversal(tag);

        internal virtual View? FindViewTraversal(int id) => Id == id ? this : null;

        internal virtual View? FindViewWithTagTraversal(Java.Lang.Object tag) => tag.Equals(Tag) ? this : null;

        public event EventHandler? Click
        {
            add
            {
                if (_onClick is not ClickEventListener events)
                {
                    events = new ClickEventListener(this);
                    SetOnClickListener(events);
                }

                events.Handlers += value;
            }
            remove
            {
                if (_onClick is ClickEventListener events)
                {
                    events.Handlers -= value;
                    if (events.Handlers == null)
                    {
                        _onClick = null;
                    }
                }
            }
        }

        public event EventHandler<LongClickEventArgs>? LongClick
        {
            add
            {
                if (_onLongClick is not LongClickEventListener events)
                {
                    events = new LongClickEventListener(this);
                    SetOnLongClickListener(events);
                }

                events.Handlers += value;
            }
            remove
            {
                if (_onLongClick is LongClickEventListener events)
                {
                    events.Handlers -= value;
                    if (events.Handlers == null)
                    {
                        _onLongClick = null;
                    }
                }
            }
        }

        public void SetOnClickListener(IOnClickListener? l)
        {
            if (l != null)
            {
                Clickable = true;
            }

            _onClick = l;
        }

        public void SetOnLongClickListener(IOnLongClickListener? l)
        {
            if (l != null)
            {
                LongClickable = true;
            }

            _onLongClick = l;
        }

        public bool HasOnClickListeners => _onClick != null;

        /// <summary>As in Android: calls the click listener, if any, whatever the enabled state.</summary>
        public virtual bool PerformClick()
        {
            if (_onClick == null)
            {
                return false;
            }

            _onClick.OnClick(this);
            return true;
        }

        public virtual bool PerformLongClick() => _onLongClick?.OnLongClick(this) ?? false;

        public bool RequestFocus()
        {
            // This stub checks only the view's own visibility, whereas Android's requestFocus also
            // returns false for a view that is not focusable or not enabled.
            if (Visibility != ViewStates.Visible)
            {
                return false;
            }

            ClearFocusIn(RootView);
            IsFocused = true;
            OnPropertyChanged(nameof(IsFocused));
            return true;
        }

        public void ClearFocus()
        {
            if (IsFocused)
            {
                IsFocused = false;
                OnPropertyChanged(nameof(IsFocused));
            }
        }

        private static void ClearFocusIn(View view)
        {
            view.ClearFocus();
            if (view is ViewGroup group)
            {
                foreach (var child in group.Children)
                {
                    ClearFocusIn(child);
                }
            }
        }

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        public ViewPropertyAnimator Animate() => _animator ??= new ViewPropertyAnimator(this);

        private ViewPropertyAnimator? _animator;

        /// <summary>
        /// This cancels the ViewPropertyAnimator's pending change, whereas Android's clearAnimation
        /// clears an android.view.animation.Animation set on the view and leaves a
        /// ViewPropertyAnimator running.
        /// </summary>
        public void ClearAnimation() => _animator?.Cancel();

        /// <summary>
        /// The body is empty in this stub, so nothing is redrawn, whereas Android schedules the
        /// view to be drawn again.
        /// </summary>
        public void Invalidate()
        {
        }

        /// <summary>
        /// Neither View nor ViewGroup here marks anything for layout; the call only climbs the
        /// Parent chain, whereas Android marks the view and schedules a measure and layout pass.
        /// </summary>
        public virtual void RequestLayout() => Parent?.RequestLayout();

        /// <summary>
        /// Nothing is checked after OnMeasure in this stub, so an override that never calls
        /// SetMeasuredDimension keeps the old measured size, whereas Android throws
        /// IllegalStateException.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual int SuggestedMinimumWidth => Math.Max(MinimumWidth, Background?.IntrinsicWidth ?? 0);

        protected virtual int SuggestedMinimumHeight => Math.Max(MinimumHeight, Background?.IntrinsicHeight ?? 0);

        public static int GetDefaultSize(int size, int measureSpec)
            => MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        public static int ResolveSize(int size, int measureSpec) => MeasureSpec.GetMode(measureSpec) switch
        {
            MeasureSpecMode.Exactly => MeasureSpec.GetSize(measureSpec),
            MeasureSpecMode.AtMost => Math.Min(size, MeasureSpec.GetSize(measureSpec)),
            _ => size,
        };

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            // OnLayout runs on every call in this stub, whether or not the bounds changed, whereas
            // Android skips onLayout when the bounds are unchanged and no layout was requested.
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>Paints the background, then OnDraw, then the children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (Background != null)
            {
                Background.SetBounds(0, 0, Width, Height);
                Background.Draw(canvas);
            }

            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void FinishInflate() => OnFinishInflate();

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void ApplyAttributes(XmlAttributeSet attrs)
        {
            if (attrs.Android("id") is { } id)
            {
                Id = AndroidStandIn.ResourceTable.ResolveReference(id);
            }

            _visibility = attrs.Android("visibility") switch
            {
                "invisible" => ViewStates.Invisible,
                "gone" => ViewStates.Gone,
                _ => ViewStates.Visible,
            };
            _enabled = attrs.Android("enabled") != "false";
            if (attrs.Android("alpha") is { } alpha)
            {
                _alpha = float.Parse(alpha, System.Globalization.CultureInfo.InvariantCulture);
            }

            _contentDescription = AttributeText(attrs, "contentDescription");
            _clickable = attrs.Android("clickable") == "true";
            _longClickable = attrs.Android("longClickable") == "true";
            Focusable = attrs.Android("focusable") == "true";
            if (AttributeText(attrs, "tag") is { } tag)
            {
                Tag = new Java.Lang.String(tag);
            }

            var padding = Dimension(attrs, "padding");
            PaddingLeft = Dimension(attrs, "paddingLeft") ?? Dimension(attrs, "paddingStart") ?? Dimension(attrs, "paddingHorizontal") ?? padding ?? 0;
            PaddingRight = Dimension(attrs, "paddingRight") ?? Dimension(attrs, "paddingEnd") ?? Dimension(attrs, "paddingHorizontal") ?? padding ?? 0;
            PaddingTop = Dimension(attrs, "paddingTop") ?? Dimension(attrs, "paddingVertical") ?? padding ?? 0;
            PaddingBottom = Dimension(attrs, "paddingBottom") ?? Dimension(attrs, "paddingVertical") ?? padding ?? 0;
            if (attrs.Android("background") is { } background)
            {
                _background = background.StartsWith('#')
                    ? new ColorDrawable(new Color(Resources.ParseColor(background)))
                    : background.StartsWith('@') ? Context.Resources.GetDrawable(AndroidStandIn.ResourceTable.ResolveReference(background)) : null;
            }
        }

        /// <summary>Not Android API: an android: (or app:) attribute's text, following @string references.</summary>
        internal string? AttributeText(XmlAttributeSet attrs, string name, string ns = XmlAttributeSet.AndroidNs)
        {
            var value = attrs.GetAttributeValue(ns, name);
            // This stub gives null for theme references that start with ?, here and in Dimension,
            // whereas Android resolves them against the current theme.
            return value == null || value.StartsWith('?') ? null : Resources.ResolveText(value);
        }

        /// <summary>Not Android API: an android: dimension attribute in pixels.</summary>
        internal int? Dimension(XmlAttributeSet attrs, string name)
        {
            var value = attrs.Android(name);
            if (value == null || value.StartsWith('?'))
            {
                return null;
            }

            return value.StartsWith('@')
                ? Context.Resources.GetDimensionPixelSize(AndroidStandIn.ResourceTable.ResolveReference(value))
                : (int)(Context.Resources.ParseDimension(value) + 0.5f);
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            public bool Handled { get; set; }
        }

        private sealed class ClickEventListener : Java.Lang.Object, IOnClickListener
        {
            private readonly View _sender;

            public ClickEventListener(View sender) => _sender = sender;

            public EventHandler? Handlers;

            public void OnClick(View v) => Handlers?.Invoke(_sender, EventArgs.Empty);
        }

        private sealed class LongClickEventListener : Java.Lang.Object, IOnLongClickListener
        {
            private readonly View _sender;

            public LongClickEventListener(View sender) => _sender = sender;

            public EventHandler<LongClickEventArgs>? Handlers;

            public bool OnLongClick(View v)
            {
                if (Handlers == null)
                {
                    return false;
                }

                var args = new LongClickEventArgs(true);
                Handlers(_sender, args);
                return args.Handled;
            }
        }

        public static class MeasureSpec
        {
            private const int ModeMask = 0x3 << 30;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new();

        public ViewGroup(Context? context) : base(context)
        {
        }

        public ViewGroup(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context? context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        /// <summary>Not Android API: the children in order.</summary>
        internal IReadOnlyList<View> Children => _children;

        public View? GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public int IndexOfChild(View? child) => child == null ? -1 : _children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public void AddView(View child, int width, int height)
        {
            var @params = GenerateDefaultLayoutParams();
            @params.Width = width;
            @params.Height = height;
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }

            child.LayoutParameters = CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
            child.Parent = this;
            // An index above the child count appends the child here, whereas Android's addView
            // throws IndexOutOfBoundsException for it and treats only a negative index as the end.
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }

            OnPropertyChanged(nameof(ChildCount));
        }

        public virtual void RemoveView(View? view)
        {
            if (view != null && _children.Remove(view))
            {
                view.Parent = null;
                OnPropertyChanged(nameof(ChildCount));
            }
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }

            _children.Clear();
            OnPropertyChanged(nameof(ChildCount));
        }

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet? attrs) => new(Context, attrs);

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new(LayoutParams.WrapContent, LayoutParams.WrapContent);

        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;

        protected virtual bool CheckLayoutParams(LayoutParams? p) => p != null;

        internal override View? FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        internal override View? FindViewWithTagTraversal(Java.Lang.Object tag)
            => base.FindViewWithTagTraversal(tag) ?? _children.Select(c => c.FindViewWithTagTraversal(tag)).FirstOrDefault(v => v != null);

        /// <summary>
        /// Android's ViewGroup is abstract and leaves onMeasure to View, whereas this stub's group
        /// wraps its content: it measures each child that is not gone unconstrained and passes the
        /// largest size plus padding, raised to the suggested minimum, through ResolveSize. For
        /// example, children 40 and 60 wide with 10 px padding on each side under AtMost 70 give
        /// min(80, 70) = 70.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = 0;
            var height = 0;
            foreach (var child in _children.Where(c => c.Visibility != ViewStates.Gone))
            {
                child.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                width = Math.Max(width, child.MeasuredWidth);
                height = Math.Max(height, child.MeasuredHeight);
            }

            SetMeasuredDimension(
                ResolveSize(Math.Max(width + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(height + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.Where(c => c.Visibility == ViewStates.Visible))
            {
                canvas.Save();
                // Only Left and Top move the canvas in this stub, so a child's TranslationX,
                // TranslationY and Alpha are not applied, whereas Android draws each child with
                // its translation and alpha.
                canvas.Translate(child.Left, child.Top);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public LayoutParams(Context? c, IAttributeSet? attrs)
            {
                if (attrs is XmlAttributeSet xml && c != null)
                {
                    Width = Size(c, xml.Android("layout_width"));
                    Height = Size(c, xml.Android("layout_height"));
                }
            }

            public int Width { get; set; }

            public int Height { get; set; }

            private static int Size(Context c, string? value) => value switch
            {
                null => WrapContent,
                "match_parent" or "fill_parent" => MatchParent,
                "wrap_content" => WrapContent,
                _ when value.StartsWith('@') => c.Resources.GetDimensionPixelSize(AndroidStandIn.ResourceTable.ResolveReference(value)),
                _ => (int)(c.Resources.ParseDimension(value) + 0.5f),
            };

            internal static int? Margin(Context? c, IAttributeSet? attrs, string name)
            {
                var value = (attrs as XmlAttributeSet)?.Android(name);
                return value == null || c == null ? null
                    : value.StartsWith('@') ? c.Resources.GetDimensionPixelSize(AndroidStandIn.ResourceTable.ResolveReference(value))
                    : (int)(c.Resources.ParseDimension(value) + 0.5f);
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                }
            }

            public MarginLayoutParams(Context? c, IAttributeSet? attrs) : base(c, attrs)
            {
                var margin = Margin(c, attrs, "layout_margin");
                LeftMargin = Margin(c, attrs, "layout_marginLeft") ?? Margin(c, attrs, "layout_marginStart") ?? Margin(c, attrs, "layout_marginHorizontal") ?? margin ?? 0;
                RightMargin = Margin(c, attrs, "layout_marginRight") ?? Margin(c, attrs, "layout_marginEnd") ?? Margin(c, attrs, "layout_marginHorizontal") ?? margin ?? 0;
                TopMargin = Margin(c, attrs, "layout_marginTop") ?? Margin(c, attrs, "layout_marginVertical") ?? margin ?? 0;
                BottomMargin = Margin(c, attrs, "layout_marginBottom") ?? Margin(c, attrs, "layout_marginVertical") ?? margin ?? 0;
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    /// <summary>Applies the target values when the duration has passed on the main looper, then runs the end action.</summary>
    public sealed class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private readonly Handler _handler = new(Looper.MainLooper);
        private float? _alpha;
        private float? _translationX;
        private float? _translationY;
        private long _duration = 300;
        private Java.Lang.IRunnable? _endAction;
        private int _generation;

        internal ViewPropertyAnimator(View view) => _view = view;

        public ViewPropertyAnimator Alpha(float value)
        {
            _alpha = value;
            return this;
        }

        public ViewPropertyAnimator TranslationX(float value)
        {
            _translationX = value;
            return this;
        }

        public ViewPropertyAnimator TranslationY(float value)
        {
            _translationY = value;
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            _duration = duration;
            return this;
        }

        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable)
        {
            _endAction = runnable;
            return this;
        }

        /// <summary>
        /// In this stub nothing happens until Start, and the values are set once when the duration
        /// ends, whereas Android starts pending changes on its own at the next frame and moves them
        /// gradually.
        /// </summary>
        public void Start()
        {
            // A later Start or Cancel bumps _generation, so an earlier posted change is dropped
            // whole, end action included, whereas Android cancels a running animation only for the
            // properties that the new one sets.
            var generation = ++_generation;
            var (alpha, x, y, end) = (_alpha, _translationX, _translationY, _endAction);
            (_alpha, _translationX, _translationY, _endAction) = (null, null, null, null);
            _handler.PostDelayed(() =>
            {
                if (generation != _generation)
                {
                    return;
                }

                if (alpha.HasValue)
                {
                    _view.Alpha = alpha.Value;
                }

                if (x.HasValue)
                {
                    _view.TranslationX = x.Value;
                }

                if (y.HasValue)
                {
                    _view.TranslationY = y.Value;
                }

                end?.Run();
            }, _duration);
        }

        public void Cancel() => _generation++;
    }
}
