using Android.Views;
using AndroidStandIn;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using ME.Dordavan.Circleindicator;

var context = Android.App.Application.Context;
var pages = new Pages(3);
var pager = new ViewPager2(context) { Adapter = pages };

var indicator = new CircleIndicator3(context);
indicator.SetViewPager(pager);                                    // one dot per page
pages.RegisterAdapterDataObserver(indicator.AdapterDataObserver); // dots follow the page count
pager.CurrentItem = 2;
indicator.AnimatePageSelected(2);  // on a device the pager's page callback makes this call
pages.Add();                       // a fourth page: the observer adds a dot

foreach (var call in JavaMethods.Calls)
{
    Console.WriteLine(call);
}

Console.WriteLine(string.Concat(Enumerable.Range(0, indicator.ChildCount).Select(i => indicator.GetChildAt(i)!.Selected ? '●' : '○')));

class Pages(int count) : RecyclerView.Adapter
{
    public override int ItemCount => count;
    public void Add() { count++; NotifyDataSetChanged(); }
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new Page(new View(parent.Context));
    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) { }
    class Page(View view) : RecyclerView.ViewHolder(view);
}
