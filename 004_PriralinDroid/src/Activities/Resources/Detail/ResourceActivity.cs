/*
 * Shows one resource in detail. The title follows the view model, while the icon, texts,
 * quick-action buttons and detail rows are inflated from its lists on every activation. Each
 * button or row runs its own command when tapped. Those click subscriptions live in the
 * activation's disp, so they end when the activity deactivates.
 */
using System.Reactive;
using System.Reactive.Disposables;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Priralin.Core.ViewModels.Resources;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;

namespace Priralin.Droid.Activities.Resources.Detail;

[Activity(Label = "@string/resources_title", ScreenOrientation = ScreenOrientation.Portrait)]
public class ResourceActivity : BaseActivity<ResourceViewModel>
{
    /// <summary>
    /// Assigned in SetupUserInterface; the null! only silences the nullable check until then.
    /// </summary>
    private ImageView _icon = null!;
    private TextView _title = null!;
    private TextView _description = null!;
    private TextView _info = null!;
    private LinearLayout _quickActions = null!;
    private LinearLayout _details = null!;

    protected override int ContentViewId => Resource.Layout.activity_resource;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        _icon = FindViewById<ImageView>(Resource.Id.resource_icon)!;
        _title = FindViewById<TextView>(Resource.Id.resource_title)!;
        _description = FindViewById<TextView>(Resource.Id.resource_description)!;
        _info = FindViewById<TextView>(Resource.Id.resource_info)!;
        _quickActions = FindViewById<LinearLayout>(Resource.Id.resource_quick_actions)!;
        _details = FindViewById<LinearLayout>(Resource.Id.resource_details)!;
    }

    protected override void SetupReactiveSubscriptions(ResourceViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        this.OneWayBind(viewModel, vm => vm.Title, v => v._title.Text)
            .DisposeWith(disp);

        // Everything else is fixed when the view model is built, so it is drawn once per
        // activation; the rows go with their click subscriptions.
        ResourcesActivity.ShowIcon(_icon, viewModel.Icon);
        _description.Text = viewModel.Description;
        _info.Text = viewModel.Info;

        // Cleared first because this runs on each activation; without it a second activation would
        // append a second set of buttons.
        _quickActions.RemoveAllViews();
        foreach (var action in viewModel.QuickActions)
        {
            // Inflated with the container as parent so its layout parameters apply, but not
            // attached; AddView attaches it after its text and click are set.
            var button = (Button)LayoutInflater.Inflate(Resource.Layout.item_resource_action, _quickActions, false)!;
            button.Text = action.Name;
            AddOpen(button, action.Open, disp);
            _quickActions.AddView(button);
        }

        // Cleared for the same reason as the quick actions, so repeated activations never
        // duplicate detail rows.
        _details.RemoveAllViews();
        foreach (var item in viewModel.DetailItems)
        {
            var row = LayoutInflater.Inflate(Resource.Layout.item_resource_detail, _details, false)!;
            row.FindViewById<TextView>(Resource.Id.item_resource_detail_name)!.Text = item.Name;
            row.FindViewById<TextView>(Resource.Id.item_resource_detail_value)!.Text = item.Value;
            AddOpen(row, item.Open, disp);
            _details.AddView(row);
        }
    }

    /// <summary>
    /// A tap runs the action; an action without a command (e.g. calling on a device that cannot
    /// dial) leaves the view disabled.
    /// </summary>
    private static void AddOpen(View view, ReactiveCommand<Unit, Unit>? open, CompositeDisposable disp)
    {
        // Enabled follows whether a command exists, so a null command gives a greyed view with no
        // click subscription; any subscription goes into the caller's disp and ends with the
        // activation.
        view.Enabled = open != null;
        if (open != null)
            view.WhenClick().InvokeCommand(open).DisposeWith(disp);
    }
}
