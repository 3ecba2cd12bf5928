// Stand-in for Android.Widget (the widgets the project's layouts and code use) and Android.Text's change
// events. Text, hint, checked state and image are kept (a text measures by its length and size, and is not painted);
// TextChanged / CheckedChange fire as in Android when the value is set (by code, a binding, or the host typing);
// PerformClick on a CompoundButton toggles it.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char>? text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char>? Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    /// <summary>
    /// Editable carries the new text as a plain string in this stub, unlike Xamarin.Android, where
    /// it is an IEditable that a listener can change in place.
    /// </summary>
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(string? editable) => Editable = editable;

        public string? Editable { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        private string _text = string.Empty;
        private string? _hint;
        private Color _textColor = Color.Black;

        public TextView(Context? context) : base(context)
        {
        }

        public TextView(Context? context, IAttributeSet? attrs) : this(context, attrs, 0)
        {
        }

        public TextView(Context? context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs is XmlAttributeSet xml)
            {
                _text = AttributeText(xml, "text") ?? string.Empty;
                _hint = AttributeText(xml, "hint");
                var color = xml.Android("textColor");
                if (color != null && color.StartsWith('#'))
                {
                    _textColor = new Color(Resources.ParseColor(color));
                }
                else if (color != null && color.StartsWith("@color/", StringComparison.Ordinal))
                {
                    _textColor = Context.Resources.GetColor(AndroidStandIn.ResourceTable.ResolveReference(color));
                }
            }
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<TextChangedEventArgs>? BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs>? TextChanged;

        public event EventHandler<AfterTextChangedEventArgs>? AfterTextChanged;

        public string? Text
        {
            get => _text;
            set
            {
                var old = _text;
                var text = value ?? string.Empty;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, text.Length));
                _text = text;
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(text), 0, old.Length, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(text));
                if (old != text)
                {
                    OnPropertyChanged();
                }
            }
        }

        public Java.Lang.ICharSequence? TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }

        public string? Hint
        {
            get => _hint;
            set => Set(ref _hint, value);
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public float TextSize { get; set; } = 28f;

        public Android.Text.Method.IMovementMethod? MovementMethod { get; set; }

        public string? Error { get; set; }

        public int CurrentTextColor => _textColor.ToArgb();

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public void SetTextColor(Color color) => Set(ref _textColor, color, nameof(CurrentTextColor));

        public void SetTextColor(ColorStateList colors) => SetTextColor(new Color(colors.DefaultColor));

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

        /// <summary>No fonts here: a character is taken as half the text size wide, a line as the text size high.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var lines = _text.Split('\n');
            var width = (int)Math.Ceiling(lines.Max(l => l.Length) * TextSize / 2) + PaddingLeft + PaddingRight;
            var height = (int)Math.Ceiling(lines.Length * TextSize) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        /// <summary>No glyphs are painted: the text is noted on the bitmap drawn into (Bitmap.Drawn).</summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (_text.Length > 0)
            {
                canvas.Record(_text);
            }
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText(Context? context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            Focusable = true;
            Clickable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; private set; }

        /// <summary>
        /// Any index is stored with no range check, and the selection is never moved. Android
        /// throws IndexOutOfBoundsException for an index past the text's length, so
        /// SetSelection(10) on a 4-character text fails there but passes here.
        /// </summary>
        public void SetSelection(int index) => SelectionStart = index;
    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button(Context? context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// Toggle and PerformClick come straight from CompoundButton, so a click on a checked radio
    /// button unchecks it here. Android's RadioButton toggles only while unchecked, so clicking a
    /// checked one leaves it checked.
    /// </summary>
    [Register("android/widget/RadioButton", DoNotGenerateAcw = true)]
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context? context) : base(context)
        {
        }
    }

    [Register("android/widget/CompoundButton", DoNotGenerateAcw = true)]
    public abstract class CompoundButton : Button
    {
        private bool _checked;

        protected CompoundButton(Context? context) : base(context)
        {
        }

        protected CompoundButton(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            _checked = (attrs as XmlAttributeSet)?.Android("checked") == "true";
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<CheckedChangeEventArgs>? CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (Set(ref _checked, value))
                {
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // This always returns true, whether or not a click listener ran. Android's
            // CompoundButton returns the base PerformClick result, which is false when no listener
            // is set.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    [Register("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context? context) : base(context)
        {
        }

        public CheckBox(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/ImageView", DoNotGenerateAcw = true)]
    public class ImageView : View
    {
        private Drawable? _drawable;
        private ColorStateList? _imageTintList;

        public ImageView(Context? context) : base(context)
        {
        }

        public ImageView(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet xml
                && (xml.Android("src") ?? xml.GetAttributeValue(XmlAttributeSet.AppNs, "srcCompat")) is { } src
                && src.StartsWith('@'))
            {
                _drawable = Context.Resources.GetDrawable(AndroidStandIn.ResourceTable.ResolveReference(src));
            }
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable? Drawable => _drawable;

        public ColorStateList? ImageTintList
        {
            get => _imageTintList;
            set => Set(ref _imageTintList, value);
        }

        public ScaleType GetScaleType() => _scaleType;

        private ScaleType _scaleType = ScaleType.FitCenter;

        public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;

        public void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : Resources.GetDrawable(resId));

        public void SetImageDrawable(Drawable? drawable) => Set(ref _drawable, drawable, nameof(Drawable));

        public void SetImageBitmap(Bitmap? bitmap) => SetImageDrawable(bitmap == null ? null : new BitmapDrawable(Resources, bitmap));

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = Math.Max(Math.Max(_drawable?.IntrinsicWidth ?? 0, 0) + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
            var height = Math.Max(Math.Max(_drawable?.IntrinsicHeight ?? 0, 0) + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
            SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
        }

        /// <summary>
        /// The drawable is always drawn at its intrinsic size, centred in the padded area, whatever
        /// the ScaleType. For example, a 40-wide drawable in a 100-wide view with no padding gets
        /// left = (100 - 40) / 2 = 30. Android scales the drawable according to the ScaleType;
        /// FitCenter, the default, scales it to fit the view.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (_drawable == null)
            {
                return;
            }

            var w = Math.Max(_drawable.IntrinsicWidth, 0);
            var h = Math.Max(_drawable.IntrinsicHeight, 0);
            var left = PaddingLeft + (Width - PaddingLeft - PaddingRight - w) / 2;
            var top = PaddingTop + (Height - PaddingTop - PaddingBottom - h) / 2;
            _drawable.SetBounds(left, top, left + w, top + h);
            _drawable.Draw(canvas);
        }

        /// <summary>
        /// Only five of Android's scale types are defined here. FitStart, FitEnd and Matrix are
        /// absent.
        /// </summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string _name;

            private ScaleType(string name) => _name = name;

            public static ScaleType Center { get; } = new("CENTER");
            public static ScaleType CenterCrop { get; } = new("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new("CENTER_INSIDE");
            public static ScaleType FitCenter { get; } = new("FIT_CENTER");
            public static ScaleType FitXy { get; } = new("FIT_XY");

            public override string ToString() => _name;
        }
    }

    [Register("android/widget/ImageButton", DoNotGenerateAcw = true)]
    public class ImageButton : ImageView
    {
        public ImageButton(Context? context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public class ProgressBar : View
    {
        public ProgressBar(Context? context) : base(context)
        {
        }

        public ProgressBar(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; } = true;
        /// <summary>
        /// Progress keeps any value it is given. Android clamps progress to the range 0 to Max, so
        /// 150 with Max 100 reads back as 100 there, and 150 here.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
    }

    [Register("android/widget/Space", DoNotGenerateAcw = true)]
    public class Space : View
    {
        public Space(Context? context) : base(context)
        {
        }

        public Space(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context? context) : base(context)
        {
        }

        public FrameLayout(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet? attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams? p) => p is LayoutParams;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context? c, IAttributeSet? attrs) : base(c, attrs)
            {
                Gravity = LinearLayout.ParseGravity((attrs as XmlAttributeSet)?.Android("layout_gravity"));
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>
    /// Any number of children is accepted here. Android's ScrollView throws IllegalStateException
    /// when a second direct child is added.
    /// </summary>
    [Register("android/widget/ScrollView", DoNotGenerateAcw = true)]
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context? context) : base(context)
        {
        }

        public ScrollView(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context? context) : base(context)
        {
        }

        public LinearLayout(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
            Orientation = (attrs as XmlAttributeSet)?.Android("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet? attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => Orientation == Orientation.Horizontal
                ? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams? p) => p is LayoutParams;

        internal static GravityFlags ParseGravity(string? value)
        {
            var gravity = GravityFlags.NoGravity;
            foreach (var part in (value ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // Only the ten names listed below are recognised. Other gravity names that Android
                // accepts, such as fill_horizontal, fill_vertical, clip_horizontal and
                // clip_vertical, add no flag here, so "fill_horizontal|top" parses as Top alone.
                gravity |= part switch
                {
                    "center" => GravityFlags.Center,
                    "center_horizontal" => GravityFlags.CenterHorizontal,
                    "center_vertical" => GravityFlags.CenterVertical,
                    "top" => GravityFlags.Top,
                    "bottom" => GravityFlags.Bottom,
                    "left" => GravityFlags.Left,
                    "right" => GravityFlags.Right,
                    "start" => GravityFlags.Start,
                    "end" => GravityFlags.End,
                    "fill" => GravityFlags.Fill,
                    _ => GravityFlags.NoGravity,
                };
            }

            return gravity;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(Context? c, IAttributeSet? attrs) : base(c, attrs)
            {
                var xml = attrs as XmlAttributeSet;
                Gravity = ParseGravity(xml?.Android("layout_gravity"));
                Weight = xml?.Android("layout_weight") is { } weight ? float.Parse(weight, System.Globalization.CultureInfo.InvariantCulture) : 0;
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; }
        }
    }

    [Register("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context? context) : base(context)
        {
        }

        public RelativeLayout(Context? context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet? attrs) => new LayoutParams(Context, attrs);

        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

        protected override bool CheckLayoutParams(ViewGroup.LayoutParams? p) => p is LayoutParams;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            /// <summary>
            /// No placement attributes such as layout_below or layout_alignParentTop are read.
            /// Android's RelativeLayout.LayoutParams keeps them as rules that position the child.
            /// </summary>
            public LayoutParams(Context? c, IAttributeSet? attrs) : base(c, attrs)
            {
            }
        }
    }
}
