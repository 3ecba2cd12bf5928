/*
 * Checks that the CircleIndicator3 wrapper forwards its calls to the Java class, and that its dot
 * children track the pager. The test builds a three-page adapter, attaches the indicator to a
 * ViewPager2 and registers the indicator's observer on the adapter. It then moves to page 2 and
 * adds a page. Finally it compares the Java calls recorded for this indicator with the expected
 * signatures.
 */
using Android.Views;
using AndroidStandIn;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using ME.Dordavan.Circleindicator;
using Xunit;

namespace Indicator.Tests;

public class CircleIndicator3Tests
{
    [Fact]
    public void Calls_reach_the_java_side_and_the_dots_follow_the_pages()
    {
        var context = Android.App.Application.Context;
        var pages = new Pages(3);
        var pager = new ViewPager2(context) { Adapter = pages };

        var indicator = new CircleIndicator3(context);
        indicator.SetViewPager(pager);
        pages.RegisterAdapterDataObserver(indicator.AdapterDataObserver);
        pager.CurrentItem = 2;
        indicator.AnimatePageSelected(2);
        // Adding a page reaches the indicator only through the observer registered above, which
        // NotifyDataSetChanged fires.
        pages.Add();

        // The class prefix is stripped from each recorded call, so an entry reads as the method
        // signature followed by its arguments in brackets.
        Assert.Equal(
            [
                "<init>(Landroid/content/Context;)V [android.app.Application]",
                "setViewPager(Landroidx/viewpager2/widget/ViewPager2;)V [androidx.viewpager2.widget.ViewPager2]",
                "getAdapterDataObserver()Landroidx/recyclerview/widget/RecyclerView$AdapterDataObserver; []",
                "animatePageSelected(I)V [2]",
            ],
            JavaMethods.Calls.Where(c => c.Self == indicator).Select(c => c.ToString().Replace("me/dordavan/circleindicator/CircleIndicator3 ", "")));
        Assert.Equal(context, indicator.Context);
        // Four dots after Add (three pages plus one), with index 2 selected because the current
        // item is still 2.
        Assert.Equal([false, false, true, false], Enumerable.Range(0, indicator.ChildCount).Select(i => indicator.GetChildAt(i)!.Selected));
    }

    private sealed class Pages(int count) : RecyclerView.Adapter
    {
        public override int ItemCount => count;

        public void Add()
        {
            count++;
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new Page(new View(parent.Context));

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
        }

        private sealed class Page(View view) : RecyclerView.ViewHolder(view);
    }
}
