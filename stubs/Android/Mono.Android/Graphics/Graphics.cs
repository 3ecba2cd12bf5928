// Stand-in for Android.Graphics and Android.Graphics.Drawables: colors, geometry, ARGB bitmaps kept as pixel
// arrays, a canvas that fills colors, circles, rectangles and bitmaps into them, and the drawables the
// project uses. Drawables from resources know their size (PNG header, or a vector's android:width/height);
// vector paths are not rasterized, and text is not painted: a bitmap lists instead which XML drawables and texts
// were drawn into it.
using System.Buffers.Binary;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Graphics
{
    public readonly struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public Color(byte r, byte g, byte b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a) => _argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new(red, green, blue);

        public static Color ParseColor(string colorString) => new(Resources.ParseColor(colorString));

        public static Color Transparent => new(0);
        public static Color Black => new(unchecked((int)0xFF000000));
        public static Color White => new(unchecked((int)0xFFFFFFFF));
        public static Color Red => new(unchecked((int)0xFFFF0000));
        public static Color Green => new(unchecked((int)0xFF00FF00));
        public static Color Blue => new(unchecked((int)0xFF0000FF));
        public static Color Gray => new(unchecked((int)0xFF888888));
        public static Color DarkGray => new(unchecked((int)0xFF444444));
        public static Color LightGray => new(unchecked((int)0xFFCCCCCC));
        public static Color Yellow => new(unchecked((int)0xFFFFFF00));

        public static implicit operator int(Color color) => color._argb;

        public static bool operator ==(Color left, Color right) => left._argb == right._argb;

        public static bool operator !=(Color left, Color right) => left._argb != right._argb;

        public bool Equals(Color other) => _argb == other._argb;

        public override bool Equals(object? obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => _argb;

        public override string ToString() => $"Color [A={A}, R={R}, G={G}, B={B}]";
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);

        public Rect(Rect? r)
        {
            if (r != null)
            {
                Set(r.Left, r.Top, r.Right, r.Bottom);
            }
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public int CenterX() => (Left + Right) >> 1;
        public int CenterY() => (Top + Bottom) >> 1;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void Set(Rect src) => Set(src.Left, src.Top, src.Right, src.Bottom);

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public override bool Equals(Java.Lang.Object? obj) => obj is Rect r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;

        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);

        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    public sealed class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Point(Point src) : this(src.X, src.Y)
        {
        }

        public int X { get; set; }
        public int Y { get; set; }

        public void Set(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override bool Equals(Java.Lang.Object? obj) => obj is Point p && p.X == X && p.Y == Y;

        public override int GetHashCode() => 31 * X + Y;

        public override string ToString() => $"Point({X}, {Y})";
    }

    public enum Format
    {
        Unknown = 0,
        Translucent = -3,
        Transparent = -2,
        Opaque = -1,
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            private readonly string _name;

            private Mode(string name) => _name = name;

            public static Mode SrcIn { get; } = new("SRC_IN");
            public static Mode SrcAtop { get; } = new("SRC_ATOP");
            public static Mode Multiply { get; } = new("MULTIPLY");

            public override string ToString() => _name;
        }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(int color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public int Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class Paint : Java.Lang.Object
    {
        private int _color = unchecked((int)0xFF000000);

        public Paint()
        {
        }

        public Paint(PaintFlags flags) => Flags = flags;

        public PaintFlags Flags { get; set; }

        public Color Color
        {
            get => new(_color);
            set => _color = value.ToArgb();
        }

        public int Alpha
        {
            get => (int)((uint)_color >> 24);
            set => _color = (_color & 0x00FFFFFF) | ((value & 0xFF) << 24);
        }

        public ColorFilter? ColorFilter { get; private set; }

        public ColorFilter? SetColorFilter(ColorFilter? filter)
        {
            ColorFilter = filter;
            return filter;
        }

        /// <summary>The color actually drawn: the color filter's color for a tint filter.</summary>
        internal int DrawColor => ColorFilter is PorterDuffColorFilter tint ? (tint.Color & 0x00FFFFFF) | (_color & unchecked((int)0xFF000000)) : _color;
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly int[] _pixels;
        private readonly List<string> _drawn = new();

        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            GetConfig = config;
            // Every config keeps full 32-bit ARGB pixels here, whereas on Android Rgb565 drops
            // alpha and some color precision, and Alpha8 keeps only alpha.
            _pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        public Config GetConfig { get; }
        public bool IsRecycled { get; private set; }
        public int RowBytes => Width * GetConfig.BytesPerPixel;
        public int ByteCount => RowBytes * Height;
        public int AllocationByteCount => ByteCount;

        /// <summary>Not Android API: what was drawn into it since it was made or erased, in order: XML drawables by
        /// resource name, and texts.</summary>
        public IReadOnlyList<string> Drawn => _drawn;

        internal void Record(string drawn) => _drawn.Add(drawn);

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            }

            return new Bitmap(width, height, config);
        }

        public void EraseColor(int color)
        {
            CheckRecycled();
            Array.Fill(_pixels, color);
            _drawn.Clear();
        }

        public int GetPixel(int x, int y)
        {
            CheckRecycled();
            return _pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, int color)
        {
            CheckRecycled();
            _pixels[Index(x, y)] = color;
        }

        public void Recycle() => IsRecycled = true;

        private int Index(int x, int y)
            => x < 0 || y < 0 || x >= Width || y >= Height ? throw new Java.Lang.IllegalArgumentException($"({x}, {y}) is outside {Width}x{Height}") : y * Width + x;

        private void CheckRecycled()
        {
            if (IsRecycled)
            {
                throw new Java.Lang.IllegalStateException("Can't call on a recycled bitmap");
            }
        }

        /// <summary>Source-over blend of one pixel.</summary>
        internal void Blend(int x, int y, int color)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                return;
            }

            var sa = (uint)color >> 24;
            if (sa == 0)
            {
                return;
            }

            var i = y * Width + x;
            if (sa == 255)
            {
                _pixels[i] = color;
                return;
            }

            var dst = (uint)_pixels[i];
            var da = dst >> 24;
            var outA = sa + da * (255 - sa) / 255;
            uint Channel(int shift) => outA == 0 ? 0 : ((((uint)color >> shift) & 0xFF) * sa + ((dst >> shift) & 0xFF) * da * (255 - sa) / 255) / outA;
            _pixels[i] = (int)(outA << 24 | Channel(16) << 16 | Channel(8) << 8 | Channel(0));
        }

        public sealed class Config : Java.Lang.Object
        {
            private Config(string name, int bytesPerPixel)
            {
                Name = name;
                BytesPerPixel = bytesPerPixel;
            }

            public static Config Alpha8 { get; } = new("ALPHA_8", 1);
            public static Config Rgb565 { get; } = new("RGB_565", 2);
            public static Config Argb8888 { get; } = new("ARGB_8888", 4);

            internal string Name { get; }
            internal int BytesPerPixel { get; }

            public override string ToString() => Name;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>A bitmap of the drawable's size; the image's pixels are not decoded (they stay transparent).</summary>
        public static Bitmap? DecodeResource(Resources res, int id)
        {
            var drawable = res.GetDrawable(id);
            if (drawable is Drawables.BitmapDrawable bitmapDrawable)
            {
                return bitmapDrawable.Bitmap;
            }

            // Android returns null when the resource is a vector or other XML drawable, whereas
            // here any drawable with a positive intrinsic size gives a blank Argb8888 bitmap of
            // that size.
            return drawable.IntrinsicWidth > 0 && drawable.IntrinsicHeight > 0
                ? Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888)
                : null;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        private readonly Stack<(int X, int Y)> _saved = new();
        private int _dx;
        private int _dy;

        public Canvas()
        {
        }

        /// <summary>
        /// There is no mutability check here, so any bitmap can be drawn into, whereas Android
        /// throws IllegalStateException for an immutable bitmap such as one from BitmapFactory.
        /// </summary>
        public Canvas(Bitmap bitmap) => Bitmap = bitmap;

        /// <summary>Not Android API: the bitmap drawn into, if any.</summary>
        internal Bitmap? Bitmap { get; private set; }

        public int Width => Bitmap?.Width ?? 0;
        public int Height => Bitmap?.Height ?? 0;

        public void SetBitmap(Bitmap? bitmap) => Bitmap = bitmap;

        /// <summary>Not Android API: notes on the bitmap what is drawn where no pixels are painted.</summary>
        internal void Record(string drawn) => Bitmap?.Record(drawn);

        public int Save()
        {
            _saved.Push((_dx, _dy));
            return _saved.Count;
        }

        /// <summary>
        /// Calling this more times than Save throws the stack's InvalidOperationException here, not
        /// Android's IllegalStateException.
        /// </summary>
        public void Restore() => (_dx, _dy) = _saved.Pop();

        /// <summary>
        /// Offsets are truncated to whole pixels, unlike Android's float matrix, so calling
        /// Translate(0.7f, 0) twice moves nothing here.
        /// </summary>
        public void Translate(float dx, float dy)
        {
            _dx += (int)dx;
            _dy += (int)dy;
        }

        /// <summary>
        /// Android fills the whole clip whatever the translation, but here the fill is offset too,
        /// so after Translate(10, 0) on a 100-pixel-wide bitmap only columns 10 to 99 are filled.
        /// </summary>
        public void DrawColor(int color) => Fill(0, 0, Width - _dx, Height - _dy, (_, _) => true, color);

        public void DrawColor(Color color) => DrawColor(color.ToArgb());

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
            => Fill((int)left, (int)top, (int)right, (int)bottom, (_, _) => true, paint.DrawColor);

        public void DrawRect(Rect r, Paint paint) => DrawRect(r.Left, r.Top, r.Right, r.Bottom, paint);

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
            => Fill((int)Math.Floor(cx - radius), (int)Math.Floor(cy - radius), (int)Math.Ceiling(cx + radius), (int)Math.Ceiling(cy + radius),
                (x, y) => (x + 0.5f - cx) * (x + 0.5f - cx) + (y + 0.5f - cy) * (y + 0.5f - cy) <= radius * radius, paint.DrawColor);

        /// <summary>
        /// The paint is ignored here, so its alpha and color filter have none of the effect they
        /// have on Android.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint? paint)
        {
            for (var y = 0; y < bitmap.Height; y++)
            {
                for (var x = 0; x < bitmap.Width; x++)
                {
                    Bitmap?.Blend(x + (int)left + _dx, y + (int)top + _dy, bitmap.GetPixel(x, y));
                }
            }
        }

        private void Fill(int left, int top, int right, int bottom, Func<int, int, bool> inside, int color)
        {
            if (Bitmap == null)
            {
                return;
            }

            for (var y = Math.Max(top, -_dy); y < Math.Min(bottom, Height - _dy); y++)
            {
                for (var x = Math.Max(left, -_dx); x < Math.Min(right, Width - _dx); x++)
                {
                    if (inside(x, y))
                    {
                        Bitmap.Blend(x + _dx, y + _dy, color);
                    }
                }
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        private readonly Rect _bounds = new();
        private int _alpha = 255;

        protected Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Rect Bounds
        {
            get => _bounds;
            set => SetBounds(value.Left, value.Top, value.Right, value.Bottom);
        }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual int Alpha
        {
            get => _alpha;
            set
            {
                _alpha = value;
                SetAlpha(value);
            }
        }

        public abstract int Opacity { get; }

        /// <summary>Not Android API: the tint last set, for the host to read.</summary>
        internal ColorStateList? Tint { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            if (_bounds.Left == left && _bounds.Top == top && _bounds.Right == right && _bounds.Bottom == bottom)
            {
                return;
            }

            _bounds.Set(left, top, right, bottom);
            OnBoundsChange(_bounds);
        }

        public Rect CopyBounds() => new(_bounds);

        public abstract void Draw(Canvas canvas);

        public abstract void SetAlpha(int alpha);

        public abstract void SetColorFilter(ColorFilter? colorFilter);

        public virtual void SetTint(int tintColor) => SetTintList(ColorStateList.ValueOf(tintColor));

        public virtual void SetTintList(ColorStateList? tint) => Tint = tint;

        public virtual Drawable Mutate() => this;

        public void InvalidateSelf() => Invalidated?.Invoke(this, EventArgs.Empty);

        /// <summary>Not Android API: raised by InvalidateSelf (Android's Drawable.Callback).</summary>
        internal event EventHandler? Invalidated;

        protected virtual void OnBoundsChange(Rect bounds)
        {
        }

        internal static Drawable FromResourceFile(Resources resources, int id, string path)
        {
            var folderDensity = DensityOf(Path.GetFileName(Path.GetDirectoryName(path)!));
            if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                var header = new byte[24];
                using (var stream = File.OpenRead(path))
                {
                    stream.ReadExactly(header);
                }

                var scale = resources.DisplayMetrics.Density / folderDensity;
                var width = (int)(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)) * scale + 0.5f);
                var height = (int)(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)) * scale + 0.5f);
                return new BitmapDrawable(resources, Bitmap.CreateBitmap(Math.Max(1, width), Math.Max(1, height), Bitmap.Config.Argb8888)) { ResourceId = id };
            }

            var root = XDocument.Load(path).Root!;
            string? Dimension(XElement? element, string name) => (string?)element?.Attribute(XName.Get(name, Android.Util.XmlAttributeSet.AndroidNs));
            var size = root.Name.LocalName == "vector" ? root : root.Element("size");
            return new VectorDrawable
            {
                ResourceId = id,
                Width = Dimension(size, "width") is { } w ? (int)resources.ParseDimension(w) : -1,
                Height = Dimension(size, "height") is { } h ? (int)resources.ParseDimension(h) : -1,
            };
        }

        private static float DensityOf(string folder)
        {
            foreach (var qualifier in folder.Split('-').Skip(1))
            {
                switch (qualifier)
                {
                    case "ldpi": return 0.75f;
                    case "mdpi": return 1f;
                    case "hdpi": return 1.5f;
                    case "xhdpi": return 2f;
                    case "xxhdpi": return 3f;
                    case "xxxhdpi": return 4f;
                }
            }

            return 1f;
        }

        /// <summary>Not Android API: the resource this drawable was loaded from, 0 if none.</summary>
        internal int ResourceId { get; init; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color) => Color = color;

        public Color Color { get; set; }

        public override int Opacity => Color.A == 255 ? (int)Format.Opaque : Color.A == 0 ? (int)Format.Transparent : (int)Format.Translucent;

        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });

        /// <summary>
        /// Android scales the base color's alpha by the given value, so a base alpha of 128 with
        /// SetAlpha(255) stays 128, whereas here the given value replaces the color's alpha.
        /// </summary>
        public override void SetAlpha(int alpha) => Color = new Color(Color.R, Color.G, Color.B, alpha);

        /// <summary>
        /// The filter is ignored here, whereas on Android a ColorDrawable draws through its color
        /// filter.
        /// </summary>
        public override void SetColorFilter(ColorFilter? colorFilter)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources? res, Bitmap? bitmap) => Bitmap = bitmap;

        public Bitmap? Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override int Opacity => (int)Format.Translucent;

        /// <summary>
        /// The bitmap is drawn at its own size from the top-left corner of the bounds, whereas
        /// Android scales it to fill the bounds.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, Bounds.Left, Bounds.Top, null);
            }
        }

        /// <summary>
        /// The alpha is ignored here, whereas Android applies it when drawing the bitmap.
        /// </summary>
        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter? colorFilter)
        {
        }
    }

    /// <summary>A drawable defined in XML (vector, shape, selector); it has a size, and drawing only notes its name.</summary>
    public class VectorDrawable : Drawable
    {
        internal int Width { get; init; } = -1;
        internal int Height { get; init; } = -1;

        public override int IntrinsicWidth => Width;

        public override int IntrinsicHeight => Height;

        public override int Opacity => (int)Format.Translucent;

        public override void Draw(Canvas canvas)
        {
            if (AndroidStandIn.ResourceTable.Find(ResourceId) is { } entry)
            {
                canvas.Record(entry.Name);
            }
        }

        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter? colorFilter)
        {
        }
    }
}
