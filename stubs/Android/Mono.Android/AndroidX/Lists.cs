// Stand-in for AndroidX.RecyclerView and AndroidX.ViewPager2, and Google.Android.Material's tabs, dialog builder
// and floating action buttons. The RecyclerView makes and binds a row for every adapter item (no recycling, no
// scrolling), so the host can find and tap rows; ViewPager2 keeps its adapter and current page.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView", DoNotGenerateAcw = true)]
    public class RecyclerView : ViewGroup
    {
        private Adapter? _adapter;
        private readonly Observer _observer;

        public RecyclerView(Context context) : this(context, null)
        {
        }

        public RecyclerView(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            _observer = new Observer(this);
        }

        public Adapter? GetAdapter() => _adapter;

        public LayoutManager? GetLayoutManager() => _layoutManager;

        private LayoutManager? _layoutManager;

        public void SetLayoutManager(LayoutManager? layout) => _layoutManager = layout;

        /// <summary>
        /// Decorations are dropped in this stub, unlike RecyclerView, which keeps them and draws
        /// them around its rows.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public void SetAdapter(Adapter? adapter)
        {
            _adapter?.UnregisterAdapterDataObserver(_observer);
            _adapter = adapter;
            _adapter?.RegisterAdapterDataObserver(_observer);
            Rebind();
        }

        private void Rebind()
        {
            RemoveAllViews();
            if (_adapter == null)
            {
                return;
            }

            for (var position = 0; position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.Position = position;
                _adapter.OnBindViewHolder(holder, position);
                AddView(holder.ItemView);
            }
        }

        private sealed class Observer : AdapterDataObserver
        {
            private readonly RecyclerView _owner;

            public Observer(RecyclerView owner) => _owner = owner;

            /// <summary>
            /// Rows are rebuilt at once on every change notice in this stub, while RecyclerView
            /// puts off rebinding until its next layout pass.
            /// </summary>
            public override void OnChanged() => _owner.Rebind();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() => _observers.ToList().ForEach(o => o.OnChanged());

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
                ItemView = null!;
            }

            public View ItemView { get; }

            internal int Position { get; set; } = -1;

            public int AdapterPosition => Position;

            public int BindingAdapterPosition => Position;

            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// Any orientation is kept here, unlike AndroidX, which throws IllegalArgumentException for
        /// a value other than Horizontal or Vertical.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) => Orientation = orientation;

        public int Orientation { get; }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    [Register("androidx/viewpager2/widget/ViewPager2", DoNotGenerateAcw = true)]
    public sealed class ViewPager2 : ViewGroup
    {
        public ViewPager2(Context context) : base(context)
        {
        }

        public ViewPager2(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter? Adapter { get; set; }

        public int CurrentItem { get; set; }

        /// <summary>
        /// The item is stored as given and smoothScroll is ignored in this stub, while ViewPager2
        /// does nothing without an adapter or items and clamps the item to the adapter's range.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll) => CurrentItem = item;
    }
}

namespace Google.Android.Material.Tabs
{
    [Register("com/google/android/material/tabs/TabLayout", DoNotGenerateAcw = true)]
    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> _tabs = new();

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }

        public int TabCount => _tabs.Count;

        public Tab? GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public Tab NewTab() => new(this);

        public void AddTab(Tab tab)
        {
            tab.Position = _tabs.Count;
            _tabs.Add(tab);
        }

        public void RemoveAllTabs() => _tabs.Clear();

        [Register("com/google/android/material/tabs/TabLayout$Tab", DoNotGenerateAcw = true)]
        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent) => Parent = parent;

            public TabLayout Parent { get; }

            public int Position { get; internal set; }

            public string? Text { get; private set; }

            public Drawable? Icon { get; private set; }

            public Tab SetText(string? text)
            {
                Text = text;
                return this;
            }

            public Tab SetIcon(int resId)
            {
                Icon = Parent.Resources.GetDrawable(resId);
                return this;
            }

            public Tab SetIcon(Drawable? icon)
            {
                Icon = icon;
                return this;
            }
        }
    }

    [Register("com/google/android/material/tabs/TabLayoutMediator", DoNotGenerateAcw = true)]
    public sealed class TabLayoutMediator : Java.Lang.Object
    {
        private readonly TabLayout _tabLayout;
        private readonly AndroidX.ViewPager2.Widget.ViewPager2 _viewPager;
        private readonly ITabConfigurationStrategy _strategy;

        /// <summary>
        /// autoRefresh is ignored in this stub; with it set, Material's mediator rebuilds the tabs
        /// whenever the adapter's data changes.
        /// </summary>
        public TabLayoutMediator(TabLayout tabLayout, AndroidX.ViewPager2.Widget.ViewPager2 viewPager, bool autoRefresh, ITabConfigurationStrategy tabConfigurationStrategy)
        {
            _tabLayout = tabLayout;
            _viewPager = viewPager;
            _strategy = tabConfigurationStrategy;
        }

        public bool IsAttached { get; private set; }

        /// <summary>
        /// Tabs are built once here, with none selected and no link to page changes, while
        /// Material's mediator also keeps the selected tab and the current page in step.
        /// </summary>
        public void Attach()
        {
            if (IsAttached)
            {
                throw new Java.Lang.IllegalStateException("TabLayoutMediator is already attached");
            }

            var adapter = _viewPager.Adapter ?? throw new Java.Lang.IllegalStateException("TabLayoutMediator attached before ViewPager2 has an adapter");
            IsAttached = true;
            _tabLayout.RemoveAllTabs();
            for (var i = 0; i < adapter.ItemCount; i++)
            {
                var tab = _tabLayout.NewTab();
                _strategy.OnConfigureTab(tab, i);
                _tabLayout.AddTab(tab);
            }
        }

        public void Detach() => IsAttached = false;

        public interface ITabConfigurationStrategy : IJavaObject
        {
            void OnConfigureTab(TabLayout.Tab tab, int position);
        }
    }
}

namespace Google.Android.Material.Dialog
{
    [Register("com/google/android/material/dialog/MaterialAlertDialogBuilder", DoNotGenerateAcw = true)]
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context)
        {
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton", DoNotGenerateAcw = true)]
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }
    }

    [Register("com/google/android/material/floatingactionbutton/ExtendedFloatingActionButton", DoNotGenerateAcw = true)]
    public class ExtendedFloatingActionButton : Button
    {
        public ExtendedFloatingActionButton(Context context) : base(context)
        {
        }

        public ExtendedFloatingActionButton(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
        }
    }
}
