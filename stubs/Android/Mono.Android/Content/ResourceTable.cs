// Stand-in for the Android resource table (resources.arsc): not Android itself, but what answers Resources
// look-ups here. It reads the part's resource XML copied to the output under res/<Assembly>/ (see
// stubs/Android/Android.Resources.targets). Resource ids are computed from type and name by the same rule the
// build step uses to write each part's Resource class, so every part agrees on every id.
using System.Xml.Linq;

namespace AndroidStandIn
{
    internal sealed class ResourceEntry
    {
        public required string Type { get; init; }
        public required string Name { get; init; }
        public required int Id { get; init; }
        public required string Package { get; init; }
        public string? FilePath { get; init; }
        public XElement? Value { get; init; }
    }

    /// <summary>
    /// Not Android: the resource id rule shared with the build step. An id is the type's number in the top byte
    /// and a 24-bit FNV-1a hash of the name below it, so ids stay the same when other resources come or go.
    /// </summary>
    public static class ResourceIds
    {
        internal static readonly string[] Types =
        [
            "anim", "animator", "array", "attr", "bool", "color", "dimen", "drawable", "font", "id", "integer",
            "interpolator", "layout", "menu", "mipmap", "navigation", "plurals", "raw", "string", "style",
            "styleable", "transition", "xml",
        ];

        /// <summary>
        /// Android's build puts 0x7f in the top byte of an app id, the type in the next byte and a
        /// sequential entry below. Here the top byte is 0x40 plus the type's index in Types, so
        /// every layout id starts 0x4c (index 12) and every string id starts 0x52 (index 18), with
        /// the hash in the low 24 bits.
        /// </summary>
        public static int Compute(string type, string name)
        {
            var typeIndex = Array.IndexOf(Types, type);
            if (typeIndex < 0)
            {
                throw new ArgumentException($"Unknown resource type '{type}'", nameof(type));
            }

            var hash = 2166136261u;
            foreach (var c in name.Replace('.', '_'))
            {
                hash ^= c;
                hash *= 16777619u;
            }

            var entry = (int)((hash ^ (hash >> 24)) & 0xFFFFFF);
            return ((0x40 + typeIndex) << 24) | (entry == 0 ? 1 : entry);
        }
    }

    internal static class ResourceTable
    {
        private static readonly object Gate = new();
        private static readonly List<string> ExtraDirectories = new();
        private static Dictionary<int, ResourceEntry>? _byId;
        private static Dictionary<(string Type, string Name), ResourceEntry>? _byName;

        public const string FrameworkPackage = "android";

        /// <summary>Adds a part's Resources folder (e.g. a source folder in a test) under a package name.</summary>
        public static void AddDirectory(string package, string directory)
        {
            lock (Gate)
            {
                ExtraDirectories.Add(package + "|" + directory);
                _byId = null;
                _byName = null;
            }
        }

        public static ResourceEntry? Find(int id)
        {
            EnsureLoaded();
            return _byId!.GetValueOrDefault(id) ?? Framework.ById.GetValueOrDefault(id);
        }

        public static ResourceEntry Get(int id, string? expectedType = null)
        {
            var entry = Find(id) ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
            if (expectedType != null && entry.Type != expectedType && !(expectedType == "drawable" && entry.Type == "mipmap"))
            {
                throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x} is a {entry.Type}, not a {expectedType}");
            }

            return entry;
        }

        public static ResourceEntry? Find(string type, string name, string? package)
        {
            name = name.Replace('.', '_');
            if (package == FrameworkPackage)
            {
                return Framework.ByName.GetValueOrDefault((type, name));
            }

            EnsureLoaded();
            return _byName!.GetValueOrDefault((type, name));
        }

        /// <summary>Resolves "@type/name", "@+id/name", "@android:type/name" to an entry id; 0 when not a reference.</summary>
        public static int ResolveReference(string value)
        {
            if (value.Length < 2 || value[0] != '@')
            {
                return 0;
            }

            var text = value.Substring(value[1] == '+' ? 2 : 1);
            string? package = null;
            var colon = text.IndexOf(':');
            if (colon >= 0)
            {
                package = text.Substring(0, colon);
                text = text.Substring(colon + 1);
            }

            var slash = text.IndexOf('/');
            if (slash < 0)
            {
                return 0;
            }

            var type = text.Substring(0, slash);
            var name = text.Substring(slash + 1);
            var entry = Find(type, name, package);
            if (entry == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException($"Resource {value} is not defined");
            }

            return entry.Id;
        }

        private static void EnsureLoaded()
        {
            if (_byId != null)
            {
                return;
            }

            lock (Gate)
            {
                if (_byId != null)
                {
                    return;
                }

                var byId = new Dictionary<int, ResourceEntry>();
                var byName = new Dictionary<(string, string), ResourceEntry>();
                var roots = new List<(string Package, string Dir)>();
                var resRoot = Path.Combine(AppContext.BaseDirectory, "res");
                if (Directory.Exists(resRoot))
                {
                    roots.AddRange(Directory.GetDirectories(resRoot).OrderBy(d => d, StringComparer.Ordinal).Select(d => (Path.GetFileName(d), d)));
                }

                roots.AddRange(ExtraDirectories.Select(e => (e.Split('|')[0], e.Split('|')[1])));
                foreach (var (package, dir) in roots)
                {
                    foreach (var entry in ResourceScanner.Scan(package, dir))
                    {
                        Add(byId, byName, entry);
                    }
                }

                _byName = byName;
                _byId = byId;
            }
        }

        private static void Add(Dictionary<int, ResourceEntry> byId, Dictionary<(string, string), ResourceEntry> byName, ResourceEntry entry)
        {
            if (byName.TryGetValue((entry.Type, entry.Name), out var existing))
            {
                // Ids are shared by every part; the same folder read twice adds nothing.
                if (entry.Type == "id" || existing.Package == entry.Package)
                {
                    return;
                }

                // Android's resource merge lets the app's definition override a library's without
                // error; here a name that two parts define stops loading with this exception.
                throw new InvalidOperationException($"Resource {entry.Type}/{entry.Name} is defined in both {existing.Package} and {entry.Package}");
            }

            if (byId.TryGetValue(entry.Id, out var clash))
            {
                throw new InvalidOperationException($"Resources {clash.Type}/{clash.Name} and {entry.Type}/{entry.Name} have the same id 0x{entry.Id:x}; rename one");
            }

            byName[(entry.Type, entry.Name)] = entry;
            byId[entry.Id] = entry;
        }

        /// <summary>The few framework resources the project's code looks up, with Android's real ids.</summary>
        private static class Framework
        {
            public static readonly Dictionary<int, ResourceEntry> ById = new();
            public static readonly Dictionary<(string, string), ResourceEntry> ByName = new();

            static Framework()
            {
                Add("id", "content", Android.Resource.Id.Content);
                Add("id", "home", Android.Resource.Id.Home);
                Add("attr", "actionBarSize", Android.Resource.Attribute.ActionBarSize);
                // The status bar height is fixed at 24dp here, where Android's value depends on
                // the device and the system version.
                Add("dimen", "status_bar_height", 0x01050000, new XElement("dimen", "24dp"));
                Add("color", "white", Android.Resource.Color.White, new XElement("color", "#ffffffff"));
                Add("color", "black", Android.Resource.Color.Black, new XElement("color", "#ff000000"));
                Add("color", "transparent", Android.Resource.Color.Transparent, new XElement("color", "#00000000"));
            }

            private static void Add(string type, string name, int id, XElement? value = null)
            {
                var entry = new ResourceEntry { Type = type, Name = name, Id = id, Package = FrameworkPackage, Value = value };
                ById[id] = entry;
                ByName[(type, name)] = entry;
            }
        }
    }

    /// <summary>
    /// Reads one Resources folder: files under type folders (layout/, drawable-hdpi/, raw/ ...) are named by file
    /// name; values/*.xml hold strings, colors, dimens, styles, arrays; "@+id/x" anywhere declares an id. Only
    /// the default configuration is read: values/ (and values-vNN), and for files the unqualified folder first.
    /// The build step (Android.Resources.targets) applies the same rules.
    /// </summary>
    internal static class ResourceScanner
    {
        public static IEnumerable<ResourceEntry> Scan(string package, string dir)
        {
            var entries = new Dictionary<(string, string), ResourceEntry>();
            void Add(string type, string name, string? file = null, XElement? value = null)
            {
                name = name.Replace('.', '_');
                if (!entries.ContainsKey((type, name)))
                {
                    entries[(type, name)] = new ResourceEntry { Type = type, Name = name, Id = ResourceIds.Compute(type, name), Package = package, FilePath = file, Value = value };
                }
            }

            // Unqualified folders are read before qualified ones, and the first definition of a
            // name wins. A values-vNN entry therefore only adds names missing from values/ and
            // never replaces one, where Android picks the vNN value on devices at or above that
            // API level.
            var folders = Directory.GetDirectories(dir)
                .Select(d => (Path: d, Name: Path.GetFileName(d)))
                .OrderBy(f => f.Name.Contains('-') ? 1 : 0).ThenBy(f => f.Name, StringComparer.Ordinal)
                .ToList();
            foreach (var (path, folder) in folders)
            {
                var type = folder.Split('-')[0];
                var isValues = type == "values";
                if (isValues && folder != "values" && !System.Text.RegularExpressions.Regex.IsMatch(folder, @"^values-v\d+$"))
                {
                    continue;
                }

                if (!isValues && !ResourceIds.Types.Contains(type))
                {
                    continue;
                }

                foreach (var file in Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal))
                {
                    var fileName = Path.GetFileName(file);
                    if (fileName.StartsWith('.'))
                    {
                        continue;
                    }

                    XDocument? xml = null;
                    if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    {
                        xml = XDocument.Load(file);
                        foreach (var attribute in xml.Descendants().Attributes())
                        {
                            if (attribute.Value.StartsWith("@+id/", StringComparison.Ordinal))
                            {
                                Add("id", attribute.Value.Substring(5));
                            }
                        }
                    }

                    if (!isValues)
                    {
                        Add(type, fileName.Split('.')[0], file);
                        continue;
                    }

                    foreach (var element in xml!.Root!.Elements())
                    {
                        foreach (var (valueType, name) in ValueEntries(element))
                        {
                            Add(valueType, name, null, element);
                        }
                    }
                }
            }

            return entries.Values;
        }

        internal static IEnumerable<(string Type, string Name)> ValueEntries(XElement element)
        {
            var name = (string?)element.Attribute("name");
            if (name == null)
            {
                yield break;
            }

            var kind = element.Name.LocalName;
            switch (kind)
            {
                case "item":
                    var itemType = (string?)element.Attribute("type");
                    if (itemType != null)
                    {
                        yield return (itemType, name);
                    }

                    break;
                case "string-array":
                case "integer-array":
                case "array":
                    yield return ("array", name);
                    break;
                case "declare-styleable":
                    foreach (var attr in element.Elements("attr"))
                    {
                        var attrName = (string?)attr.Attribute("name");
                        if (attrName != null && !attrName.StartsWith("android:", StringComparison.Ordinal))
                        {
                            yield return ("attr", attrName);
                        }
                    }

                    break;
                case "string":
                case "color":
                case "dimen":
                case "bool":
                case "integer":
                case "style":
                case "plurals":
                case "attr":
                case "drawable":
                    yield return (kind, name);
                    break;
            }
        }
    }
}
