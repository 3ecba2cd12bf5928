// Stand-in for Android.Views.LayoutInflater and MenuInflater, and the menu types (IMenu, IMenuItem). The
// inflater builds the view tree from the parts' layout XML: the element name gives the view class (short
// names are android.widget./android.view. classes, dotted names are matched against [Register] Java names,
// then against managed type names), android:id="@+id/x" gives Resource.Id.x. <include> and <merge> work.
// An element with no matching view class, or a layout that does not exist, throws.
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly ConcurrentDictionary<string, Type?> ViewTypes = new();

        protected LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new(context ?? throw new Java.Lang.NullPointerException("context"));

        public static LayoutInflater FromContext(Context context) => From(context);

        public View Inflate(int resource, ViewGroup? root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup? root, bool attachToRoot)
        {
            var element = Context.Resources.GetXml(resource, "layout");
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }

                InflateChildren(element, root);
                return root;
            }

            var attrs = new XmlAttributeSet(element);
            var view = CreateView(element, attrs);
            ViewGroup.LayoutParams? @params = null;
            if (root != null)
            {
                @params = root.GenerateLayoutParams(attrs);
                if (!attachToRoot)
                {
                    view.LayoutParameters = @params;
                }
            }

            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }

            view.FinishInflate();
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params!);
                return root;
            }

            return view;
        }

        private void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var element in parentElement.Elements())
            {
                // Only include, requestFocus and merge are special here, so a <tag> child element
                // falls through to CreateView and throws InflateException in this stub, whereas
                // Android's inflater sets it as a keyed tag on the parent view.
                switch (element.Name.LocalName)
                {
                    case "include":
                        Include(element, parent);
                        continue;
                    case "requestFocus":
                        parent.RequestFocus();
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }

                var attrs = new XmlAttributeSet(element);
                var view = CreateView(element, attrs);
                var @params = parent.GenerateLayoutParams(attrs);
                if (view is ViewGroup group)
                {
                    InflateChildren(element, group);
                }

                view.FinishInflate();
                parent.AddView(view, @params);
            }
        }

        private void Include(XElement include, ViewGroup parent)
        {
            var layout = (string?)include.Attribute("layout") ?? throw new InflateException("You must specify a layout in the include tag: <include layout=\"@layout/layoutID\" />");
            var layoutId = AndroidStandIn.ResourceTable.ResolveReference(layout);
            var includeAttrs = new XmlAttributeSet(include);
            var element = Context.Resources.GetXml(layoutId, "layout");
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, parent);
                return;
            }

            var attrs = new XmlAttributeSet(element);
            var view = CreateView(element, attrs);
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }

            view.FinishInflate();
            var @params = includeAttrs.Android("layout_width") != null && includeAttrs.Android("layout_height") != null
                ? parent.GenerateLayoutParams(includeAttrs)
                : parent.GenerateLayoutParams(attrs);
            if (includeAttrs.Android("id") is { } id)
            {
                view.Id = AndroidStandIn.ResourceTable.ResolveReference(id);
            }

            if (includeAttrs.Android("visibility") is { } visibility)
            {
                view.Visibility = visibility switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            }

            parent.AddView(view, @params);
        }

        private View CreateView(XElement element, IAttributeSet attrs)
        {
            var name = element.Name.LocalName == "view" ? (string?)element.Attribute("class") ?? throw new InflateException("<view> needs a class attribute") : element.Name.LocalName;
            var type = ResolveViewType(name) ?? throw new InflateException($"Binary XML: Error inflating class {name}: no view class of that name");
            var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, [typeof(Context), typeof(IAttributeSet)])
                              ?? throw new InflateException($"Binary XML: Error inflating class {name}: {type} has no (Context, IAttributeSet) constructor");
            try
            {
                return (View)constructor.Invoke([Context, attrs]);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InflateException($"Binary XML: Error inflating class {name}: {e.InnerException.Message}") { Source = e.InnerException.Source };
            }
        }

        internal static Type? ResolveViewType(string name) => ViewTypes.GetOrAdd(name, n =>
        {
            var candidates = n.Contains('.') ? [n] : new[] { "android.widget." + n, "android.view." + n, "android.webkit." + n };
            var views = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).Select(t => t!);
                    }
                })
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            foreach (var candidate in candidates)
            {
                var javaName = candidate.Replace('.', '/');
                var registered = views.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == javaName);
                if (registered != null)
                {
                    return registered;
                }
            }

            return views.FirstOrDefault(t => t.FullName != null && string.Equals(t.FullName, n, StringComparison.OrdinalIgnoreCase));
        });
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context) => _context = context;

        public void Inflate(int menuRes, IMenu menu)
        {
            var root = _context.Resources.GetXml(menuRes, "menu");
            AddItems(root, (Menu)menu, 0);
        }

        private void AddItems(XElement parent, Menu menu, int groupId)
        {
            foreach (var element in parent.Elements())
            {
                var attrs = new XmlAttributeSet(element);
                var id = attrs.Android("id") is { } idText ? AndroidStandIn.ResourceTable.ResolveReference(idText) : 0;
                if (element.Name.LocalName == "group")
                {
                    // Only the group's id reaches its items in this stub, whereas Android's
                    // MenuInflater also gives them the group's visible, enabled and
                    // checkableBehavior values as defaults.
                    AddItems(element, menu, id);
                    continue;
                }

                if (element.Name.LocalName != "item")
                {
                    continue;
                }

                var title = attrs.Android("title") is { } t ? Android.Content.Res.Resources.ResolveText(t) : null;
                var order = attrs.Android("orderInCategory") is { } o ? int.Parse(o, System.Globalization.CultureInfo.InvariantCulture) : 0;
                var item = (MenuItem)menu.Add(groupId, id, order, title);
                if (attrs.Android("icon") is { } icon)
                {
                    item.SetIcon(AndroidStandIn.ResourceTable.ResolveReference(icon));
                }

                item.SetVisible(attrs.Android("visible") != "false");
                item.SetEnabled(attrs.Android("enabled") != "false");
                // This stub does not read android:checked or android:showAsAction and skips a
                // <menu> nested in an <item>, whereas Android's MenuInflater applies both
                // attributes and builds a SubMenu from the nested menu.
                item.SetCheckable(attrs.Android("checkable") == "true");
            }
        }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(string? title);
        IMenuItem Add(int groupId, int itemId, int order, string? title);
        void Clear();
        IMenuItem? FindItem(int id);
        IMenuItem GetItem(int index);
        bool HasVisibleItems { get; }
        void RemoveItem(int id);
        int Size();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Drawable? Icon { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        bool IsCheckable { get; }
        bool IsChecked { get; }
        Java.Lang.ICharSequence? TitleFormatted { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(Drawable? icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(string? title);
        IMenuItem SetTitle(int title);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener? menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener : IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    /// <summary>The menu that activities, fragments and popups fill (Android's internal MenuBuilder).</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new();

        public Menu(Context context) => Context = context;

        public Context Context { get; }

        public IReadOnlyList<MenuItem> Items => _items;

        public IMenuItem Add(string? title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string? title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            var index = _items.FindIndex(i => i.Order > order);
            _items.Insert(index < 0 ? _items.Count : index, item);
            return item;
        }

        public void Clear() => _items.Clear();

        public IMenuItem? FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public IMenuItem GetItem(int index) => _items[index];

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        /// <summary>
        /// RemoveAll drops every item with this id, whereas Android's MenuBuilder.removeItem
        /// removes only the first item that matches.
        /// </summary>
        public void RemoveItem(int id) => _items.RemoveAll(i => i.ItemId == id);

        public int Size() => _items.Count;
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Menu _menu;
        private IMenuItemOnMenuItemClickListener? _listener;

        public MenuItem(Menu menu, int groupId, int itemId, int order, string? title)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public Drawable? Icon { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool IsVisible { get; private set; } = true;
        public bool IsCheckable { get; private set; }
        public bool IsChecked { get; private set; }
        public string? Title { get; private set; }
        public Java.Lang.ICharSequence? TitleFormatted => Title == null ? null : new Java.Lang.String(Title);

        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetIcon(Drawable? icon) { Icon = icon; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : _menu.Context.Resources.GetDrawable(iconRes); return this; }
        public IMenuItem SetTitle(string? title) { Title = title; return this; }
        public IMenuItem SetTitle(int title) { Title = _menu.Context.Resources.GetString(title); return this; }

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener? menuItemClickListener)
        {
            _listener = menuItemClickListener;
            return this;
        }

        /// <summary>As Android's MenuItemImpl.invoke: the item's own listener first, then the owner's callback.</summary>
        public bool Invoke(Func<IMenuItem, bool>? callback)
        {
            if (!IsEnabled)
            {
                return false;
            }

            if (_listener != null && _listener.OnMenuItemClick(this))
            {
                return true;
            }

            return callback?.Invoke(this) ?? false;
        }
    }
}
