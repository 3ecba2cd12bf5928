// Stand-in for the Java side of me.dordavan.circleindicator, the page indicator that 001 binds (CircleIndicator2
// follows a RecyclerView with a SnapHelper, CircleIndicator3 a ViewPager2), and the two types only its binding
// names: Android.Animation.Animator and AndroidX's SnapHelper. The bodies run for the binding's JNI calls and keep
// what the Java view keeps: its dots (child views), the selected dot, the pager or list it follows and its
// adapter-data observer. Dots get no drawables and no animators here: the selected dot is marked Selected instead,
// and initialize(Config) changes nothing.
using System.Runtime.CompilerServices;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Java.Interop;

namespace Android.Animation
{
    [Register("android/animation/Animator", DoNotGenerateAcw = true)]
    public abstract class Animator : Java.Lang.Object
    {
    }
}

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/SnapHelper", DoNotGenerateAcw = true)]
    public abstract class SnapHelper : Java.Lang.Object
    {
    }
}

namespace AndroidStandIn
{
    internal sealed class CircleIndicatorJava
    {
        private const string Package = "me/dordavan/circleindicator/";
        private static readonly ConditionalWeakTable<IJavaPeerable, CircleIndicatorJava> States = new();

        private readonly LinearLayout _view;
        private readonly Observer _observer;
        private ViewPager2? _pager;
        private RecyclerView? _list;
        private SnapHelper? _snap;
        private int _last = -1;

        private CircleIndicatorJava(LinearLayout view)
        {
            _view = view;
            _observer = new Observer(this);
        }

        private RecyclerView.Adapter? Adapter => _pager != null ? _pager.Adapter : _list?.GetAdapter();

        private static CircleIndicatorJava Of(IJavaPeerable view) => States.GetValue(view, v => new CircleIndicatorJava((LinearLayout)v));

        internal static void Register()
        {
            foreach (var name in new[] { "CircleIndicator2", "CircleIndicator3" })
            {
                void On(string member, Action<CircleIndicatorJava, JniArgumentValue[]> body)
                    => JavaMethods.Register(Package + name, member, (self, a) =>
                    {
                        body(Of(self), a);
                        return null;
                    });

                JavaMethods.Register(Package + name, "getAdapterDataObserver.()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver;",
                    (self, _) => Of(self)._observer);
                On("createIndicators.(II)V", (s, a) => s.Create(a[0].AsInt32, a[1].AsInt32));
                On("animatePageSelected.(I)V", (s, a) => s.Select(a[0].AsInt32));
                On("initialize.(Lme/dordavan/circleindicator/Config;)V", (_, _) => { });
                On("addIndicator.(I)V", (s, _) => s._view.AddView(new View(s._view.Context)));
                foreach (var restyle in new[] { "changeIndicatorResource.(I)V", "changeIndicatorResource.(II)V", "tintIndicator.(I)V", "tintIndicator.(II)V", "changeIndicatorBackground.()V" })
                {
                    // The Java view swaps or tints the dots' drawables in these calls. Here each
                    // call only reapplies the last selected position, so a last position of -1
                    // (none yet) leaves every dot unselected.
                    On(restyle, (s, _) => s.Select(s._last));
                }

                if (name == "CircleIndicator3")
                {
                    // Here setViewPager only sizes and selects the dots from the pager's adapter.
                    // The Java method also registers a page-change callback on the ViewPager2 so
                    // the selected dot follows swipes; this stub registers none.
                    On("setViewPager.(Landroidx/viewpager2/widget/ViewPager2;)V", (s, a) =>
                    {
                        s._pager = a[0].AsObject<ViewPager2>();
                        if (s.Adapter != null)
                        {
                            s.Create();
                        }
                    });
                }
                else
                {
                    On("attachToRecyclerView.(Landroidx/recyclerview/widget/RecyclerView;Landroidx/recyclerview/widget/SnapHelper;)V", (s, a) =>
                    {
                        (s._list, s._snap) = (a[0].AsObject<RecyclerView>(), a[1].AsObject<SnapHelper>());
                        s.Create();
                    });
                    JavaMethods.Register(Package + name, "getSnapPosition.(Landroidx/recyclerview/widget/RecyclerView$LayoutManager;)I",
                        (self, a) => Of(self).SnapPosition(a[0].AsObject<RecyclerView.LayoutManager>()));
                }
            }
        }

        // The stand-in list does not scroll, so the snapped row is the first.
        private int SnapPosition(RecyclerView.LayoutManager? layout) => _snap == null || layout == null || Adapter?.ItemCount is not > 0 ? -1 : 0;

        private void Create() => Create(Adapter?.ItemCount ?? 0, _pager?.CurrentItem ?? SnapPosition(_list?.GetLayoutManager()));

        private void Create(int count, int current)
        {
            while (_view.ChildCount > count)
            {
                _view.RemoveViewAt(count);
            }

            while (_view.ChildCount < count)
            {
                _view.AddView(new View(_view.Context));
            }

            Select(current);
        }

        private void Select(int position)
        {
            _last = position;
            for (var i = 0; i < _view.ChildCount; i++)
            {
                _view.GetChildAt(i)!.Selected = i == position;
            }
        }

        private sealed class Observer : RecyclerView.AdapterDataObserver
        {
            private readonly CircleIndicatorJava _owner;

            public Observer(CircleIndicatorJava owner) => _owner = owner;

            public override void OnChanged()
            {
                if ((_owner._pager != null || _owner._list != null) && (_owner.Adapter?.ItemCount ?? 0) != _owner._view.ChildCount)
                {
                    _owner.Create();
                }
            }
        }
    }
}
