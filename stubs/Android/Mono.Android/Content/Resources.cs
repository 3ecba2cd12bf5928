// Stand-in for Android.Content.Res (Resources, Theme, Configuration, ColorStateList) and Android.Util's
// TypedValue/DisplayMetrics. Values come from the parts' resource XML through AndroidStandIn.ResourceTable;
// the screen is a fixed phone (1080x1920 px, density 2), in the light (day) configuration unless the host
// changes Configuration.UiMode.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidStandIn;

namespace Android.Content.Res
{
    [Flags]
    public enum UiMode
    {
        TypeUndefined = 0,
        TypeNormal = 1,
        TypeMask = 15,
        NightUndefined = 0,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public int ScreenWidthDp { get; set; } = 540;
        public int ScreenHeightDp { get; set; } = 960;
        public int DensityDpi { get; set; } = 320;
    }

    /// <summary>
    /// Keeps only a default colour, so every state gets the same colour here; Android's
    /// ColorStateList can also map view states such as pressed or disabled to their own colours.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(int color) => DefaultColor = color;

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color) => new(color.ToArgb());

        public static ColorStateList ValueOf(int color) => new(color);

        public override bool Equals(Java.Lang.Object? obj) => obj is ColorStateList other && other.DefaultColor == DefaultColor;

        public override int GetHashCode() => DefaultColor;
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new();

        internal Resources()
        {
        }

        public Configuration Configuration { get; } = new();

        public DisplayMetrics DisplayMetrics { get; } = new();

        public Theme NewTheme() => new(this);

        public int GetIdentifier(string name, string? defType, string? defPackage)
        {
            var type = defType;
            var package = defPackage;
            var colon = name.IndexOf(':');
            if (colon >= 0)
            {
                package = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }

            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                type = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }

            if (type == null || Array.IndexOf(ResourceIds.Types, type) < 0)
            {
                return 0;
            }

            return ResourceTable.Find(type, name, package)?.Id ?? 0;
        }

        public string GetResourceName(int resid)
        {
            var entry = ResourceTable.Get(resid);
            return $"{entry.Package}:{entry.Type}/{entry.Name}";
        }

        public string GetResourceEntryName(int resid) => ResourceTable.Get(resid).Name;

        public string GetResourceTypeName(int resid) => ResourceTable.Get(resid).Type;

        public string GetString(int id) => ValueText(ResourceTable.Get(id, "string"));

        public string GetString(int id, params Java.Lang.Object[] formatArgs)
            => JavaFormatter.Format(GetString(id), formatArgs.Select(Java.Lang.Object.ToManaged).ToArray());

        public string[] GetStringArray(int id)
            => ResourceTable.Get(id, "array").Value!.Elements("item").Select(i => ResolveText(i.Value)).ToArray();

        public bool GetBoolean(int id) => bool.Parse(ValueText(ResourceTable.Get(id, "bool")));

        public int GetInteger(int id) => int.Parse(ValueText(ResourceTable.Get(id, "integer")), CultureInfo.InvariantCulture);

        public Color GetColor(int id) => GetColor(id, null);

        /// <summary>
        /// The theme argument is ignored here, so a colour that refers to a theme attribute cannot
        /// resolve; Android uses the theme to resolve such references.
        /// </summary>
        public Color GetColor(int id, Theme? theme) => new(ParseColor(ValueText(ResourceTable.Get(id, "color"))));

        public float GetDimension(int id) => ParseDimension(ValueText(ResourceTable.Get(id, "dimen")));

        public int GetDimensionPixelSize(int id)
        {
            var value = GetDimension(id);
            var size = (int)(value + 0.5f);
            return size != 0 ? size : value == 0 ? 0 : value > 0 ? 1 : -1;
        }

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>
        /// The theme argument is not used by this stub; Android passes it on to inflate drawables
        /// whose XML refers to theme attributes.
        /// </summary>
        public Drawable GetDrawable(int id, Theme? theme)
        {
            var entry = ResourceTable.Find(id) ?? throw new NotFoundException($"Resource ID #0x{id:x}");
            if (entry.Type == "color")
            {
                return new ColorDrawable(GetColor(id));
            }

            if (entry.Type != "drawable" && entry.Type != "mipmap")
            {
                throw new NotFoundException($"Resource ID #0x{id:x} is a {entry.Type}, not a drawable");
            }

            return Drawable.FromResourceFile(this, id, entry.FilePath ?? throw new NotFoundException($"Drawable {entry.Name} is not a file"));
        }

        public Stream OpenRawResource(int id)
        {
            var entry = ResourceTable.Get(id);
            return File.OpenRead(entry.FilePath ?? throw new NotFoundException($"Resource {entry.Name} is not a file"));
        }

        /// <summary>Not Android API: the parsed XML of a layout, menu or xml resource.</summary>
        internal XElement GetXml(int id, string type)
        {
            var entry = ResourceTable.Get(id, type);
            return XDocument.Load(entry.FilePath!).Root!;
        }

        private static string ValueText(ResourceEntry entry)
            => entry.Value == null ? throw new NotFoundException($"{entry.Type}/{entry.Name} has no value") : ResolveText(entry.Value.Value);

        /// <summary>Follows "@type/name" references and applies string-resource escaping.</summary>
        internal static string ResolveText(string raw)
        {
            var text = raw.Trim();
            if (text.StartsWith('@') && !text.StartsWith("@+", StringComparison.Ordinal))
            {
                var entry = ResourceTable.Get(ResourceTable.ResolveReference(text));
                return ValueText(entry);
            }

            return Unescape(raw);
        }

        private static string Unescape(string raw)
        {
            var quoted = raw.Length >= 2 && raw.Trim().StartsWith('"') && raw.Trim().EndsWith('"');
            var text = quoted ? raw.Trim()[1..^1] : Regex.Replace(raw.Trim(), @"\s+", " ");
            var result = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] != '\\' || i + 1 >= text.Length)
                {
                    result.Append(text[i]);
                    continue;
                }

                var c = text[++i];
                result.Append(c switch { 'n' => '\n', 't' => '\t', _ => c });
            }

            return result.ToString();
        }

        internal static int ParseColor(string text)
        {
            var hex = text.TrimStart('#');
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return hex.Length switch
            {
                3 => unchecked((int)(0xFF000000 | Expand(value >> 8) << 16 | Expand(value >> 4) << 8 | Expand(value))),
                4 => unchecked((int)(Expand(value >> 12) << 24 | Expand(value >> 8) << 16 | Expand(value >> 4) << 8 | Expand(value))),
                6 => unchecked((int)(0xFF000000 | value)),
                8 => unchecked((int)value),
                _ => throw new FormatException($"'{text}' is not a color"),
            };

            static uint Expand(uint nibble) => (nibble & 0xF) * 0x11;
        }

        internal float ParseDimension(string text)
        {
            var match = Regex.Match(text.Trim(), @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)$");
            if (!match.Success)
            {
                throw new FormatException($"'{text}' is not a dimension");
            }

            var value = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var unit = match.Groups[2].Value switch
            {
                "dp" or "dip" => ComplexUnitType.Dip,
                "sp" => ComplexUnitType.Sp,
                "pt" => ComplexUnitType.Pt,
                "in" => ComplexUnitType.In,
                "mm" => ComplexUnitType.Mm,
                _ => ComplexUnitType.Px,
            };
            return TypedValue.ApplyDimension(unit, value, DisplayMetrics);
        }

        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string? message) : base(message)
            {
            }
        }

        public sealed class Theme : Java.Lang.Object
        {
            private readonly Resources _resources;

            internal Theme(Resources resources) => _resources = resources;

            public Resources Resources => _resources;

            /// <summary>The theme knows the framework attributes the project reads; everything else is unresolved.</summary>
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                // The 56dp value is fixed here whatever theme or resolveRefs is given; a real
                // theme reads the attribute from the styles it has applied.
                if (resid == Android.Resource.Attribute.ActionBarSize)
                {
                    outValue.Type = TypedValue.TypeDimension;
                    outValue.Data = TypedValue.CreateComplexDimension(56, ComplexUnitType.Dip);
                    return true;
                }

                return false;
            }
        }
    }

    /// <summary>Java's String.format for the patterns string resources use (%s, %d, %1$s, %.2f, %%, %n).</summary>
    internal static class JavaFormatter
    {
        private static readonly Regex Pattern = new(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sSdfxXc%n])");

        public static string Format(string format, object?[] args)
        {
            var next = 0;
            return Pattern.Replace(format, m =>
            {
                var conversion = m.Groups[5].Value;
                if (conversion == "%")
                {
                    return "%";
                }

                if (conversion == "n")
                {
                    return "\n";
                }

                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - 1 : next++;
                var arg = index < args.Length ? args[index] : throw new FormatException($"Missing format argument {index + 1} for '{format}'");
                var precision = m.Groups[4].Success ? int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) : (int?)null;
                var text = conversion switch
                {
                    "d" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(',') ? "N0" : "D", CultureInfo.InvariantCulture),
                    "f" => Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (precision ?? 6), CultureInfo.InvariantCulture),
                    "x" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture),
                    "X" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("X", CultureInfo.InvariantCulture),
                    "S" => (arg?.ToString() ?? "null").ToUpperInvariant(),
                    _ => arg switch { null => "null", bool b => b ? "true" : "false", _ => arg.ToString() ?? "null" },
                };
                if (conversion is "s" or "S" && precision.HasValue && text.Length > precision.Value)
                {
                    text = text.Substring(0, precision.Value);
                }

                var width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
                return m.Groups[2].Value.Contains('-') ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains('0') ? '0' : ' ');
            });
        }
    }
}

namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string? message) : base(message)
        {
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public int DensityDpi { get; set; } = 320;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Xdpi { get; set; } = 320f;
        public float Ydpi { get; set; } = 320f;
    }

    public class TypedValue : Java.Lang.Object
    {
        public const int TypeNull = 0;
        public const int TypeDimension = 5;

        private static readonly float[] RadixMults = [1f / (1 << 8), 1f / (1 << 15), 1f / (1 << 23), 1f / (1u << 31)];

        public int Type { get; set; }
        public int Data { get; set; }
        public int ResourceId { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi * (1f / 72),
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi * (1f / 25.4f),
            _ => 0,
        };

        public static float ComplexToFloat(int complex) => (complex & unchecked((int)0xffffff00)) * RadixMults[(complex >> 4) & 3];

        public static float ComplexToDimension(int data, DisplayMetrics metrics)
            => ApplyDimension((ComplexUnitType)(data & 0xf), ComplexToFloat(data), metrics);

        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            var value = ComplexToFloat(data);
            var f = ApplyDimension((ComplexUnitType)(data & 0xf), value, metrics);
            var result = (int)(f >= 0 ? f + 0.5f : f - 0.5f);
            return result != 0 ? result : value == 0 ? 0 : value > 0 ? 1 : -1;
        }

        /// <summary>Encodes a whole-number dimension the way aapt does (radix 23p0).</summary>
        internal static int CreateComplexDimension(int value, ComplexUnitType unit) => (value << 8) | (int)unit;
    }
}
