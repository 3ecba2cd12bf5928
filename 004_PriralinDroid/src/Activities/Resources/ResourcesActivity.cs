/*
 * Lists resource groups. Whenever ResourceGroups changes, ShowGroups rebuilds the whole list from
 * scratch and hands back the click subscriptions of its rows as one disposable. The
 * SerialDisposable keeps only the latest of these, so old rows stop sending commands once new ones
 * exist. ShowIcon is shared with the detail activity to turn an icon name into a drawable.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Priralin.Core.ViewModels.Resources;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;

namespace Priralin.Droid.Activities.Resources;

[Activity(Label = "@string/resources_title", ScreenOrientation = ScreenOrientation.Portrait)]
public class ResourcesActivity : BaseActivity<ResourcesViewModel>
{
    private LinearLayout _list = null!;

    protected override int ContentViewId => Resource.Layout.activity_resources;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        _list = FindViewById<LinearLayout>(Resource.Id.resources_list)!;
    }

    protected override void SetupReactiveSubscriptions(ResourcesViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // Binds the view model's Title to the activity's own Title property, not to a view.
        this.OneWayBind(viewModel, vm => vm.Title, v => v.Title)
            .DisposeWith(disp);

        // The rows' click subscriptions are replaced together with the rows on every new list.
        var rows = new SerialDisposable().DisposeWith(disp);
        // Assigning rows.Disposable disposes the previous set of row subscriptions before the new
        // set takes its place.
        viewModel.WhenAnyValue(vm => vm.ResourceGroups)
            .Subscribe(groups => rows.Disposable = ShowGroups(viewModel, groups))
            .DisposeWith(disp);
    }

    /// <summary>
    /// Each group is a header (icon, name, description) followed by one row per resource; a tap
    /// on a row opens that resource.
    /// </summary>
    private IDisposable ShowGroups(ResourcesViewModel viewModel, ResourceGroupViewModel[] groups)
    {
        var disp = new CompositeDisposable();
        var inflater = LayoutInflater;
        // Every call starts from an empty list, so headers and rows never pile up across updates;
        // an empty groups array leaves the list empty.
        _list.RemoveAllViews();

        foreach (var group in groups)
        {
            var header = inflater.Inflate(Resource.Layout.item_resource_group, _list, false)!;
            header.FindViewById<TextView>(Resource.Id.item_resource_group_name)!.Text = group.Name;
            header.FindViewById<TextView>(Resource.Id.item_resource_group_description)!.Text = group.Description;
            ShowIcon(header.FindViewById<ImageView>(Resource.Id.item_resource_group_icon)!, group.Icon);
            _list.AddView(header);

            foreach (var item in group.Items)
            {
                var row = inflater.Inflate(Resource.Layout.item_resource, _list, false)!;
                row.FindViewById<TextView>(Resource.Id.item_resource_title)!.Text = item.Title;
                row.FindViewById<TextView>(Resource.Id.item_resource_description)!.Text = item.Description;
                // The click carries no data, so Select swaps in the row's item, which becomes the
                // parameter of OpenResource.
                row.WhenClick()
                    .Select(_ => item)
                    .InvokeCommand(viewModel.OpenResource)
                    .DisposeWith(disp);
                _list.AddView(row);
            }
        }

        // The caller owns this disposable; disposing it ends every row subscription made in this
        // call.
        return disp;
    }

    /// <summary>
    /// Shows the drawable named by a resource icon (e.g. "ic_resource_chat"); without one the
    /// view is hidden.
    /// </summary>
    internal static void ShowIcon(ImageView view, string icon)
    {
        var context = view.Context!;
        // GetIdentifier looks the name up among this app's drawables and returns 0 when there is
        // none.
        var id = context.Resources!.GetIdentifier(icon, "drawable", context.PackageName);
        if (id == 0)
        {
            view.Visibility = ViewStates.Gone;
            return;
        }

        view.SetImageResource(id);
    }
}
