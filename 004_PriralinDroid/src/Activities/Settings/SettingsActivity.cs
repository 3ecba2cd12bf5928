/*
 * Shows the settings screen and serves as the view model's UI delegate. SetupUserInterface finds
 * the views once. Each SetupReactiveSubscriptions call registers the activity as
 * SettingViewDelegate, binds texts and row visibility to view-model properties, and binds taps on
 * rows and buttons to commands, all disposed together. The two public dialog methods wrap a
 * Material alert dialog in a Task, so the view model can await the user's answer. A dismissal
 * without a choice completes that task with false or null.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Dialog;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Devices.Sensors;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.ViewModels.Settings;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;

namespace Priralin.Droid.Activities.Settings;

[Activity(Label = "@string/settings_title", ScreenOrientation = ScreenOrientation.Portrait)]
public class SettingsActivity : BaseActivity<SettingsViewModel>, ISettingViewUIDelegate
{
    /// <summary>
    /// Holds every value of the enum in declaration order. The dialog's item list and the index in
    /// its click handler both use this one array, so item i always means Formats[i].
    /// </summary>
    private static readonly CoordinateFormat[] Formats = Enum.GetValues<CoordinateFormat>();

    /// <summary>
    /// Assigned in SetupUserInterface before any binding uses them.
    /// </summary>
    private TextView _phoneHeader = null!;
    private TextView _phone = null!;
    private Button _removePhone = null!;
    private View _coordinateFormatRow = null!;
    private TextView _coordinateFormat = null!;
    private View _customNumberRow = null!;
    private TextView _customNumber = null!;
    private View _consentRow = null!;
    private TextView _consent = null!;
    private TextView _healthInfo = null!;
    private TextView _privacyPolicy = null!;
    private TextView _terms = null!;
    private TextView _appVersion = null!;

    protected override int ContentViewId => Resource.Layout.activity_settings;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        _phoneHeader = FindViewById<TextView>(Resource.Id.settings_phone_header)!;
        _phone = FindViewById<TextView>(Resource.Id.settings_phone)!;
        _removePhone = FindViewById<Button>(Resource.Id.settings_remove_phone_button)!;
        _coordinateFormatRow = FindViewById(Resource.Id.settings_coordinate_format_row)!;
        _coordinateFormat = FindViewById<TextView>(Resource.Id.settings_coordinate_format)!;
        _customNumberRow = FindViewById(Resource.Id.settings_custom_number_row)!;
        _customNumber = FindViewById<TextView>(Resource.Id.settings_custom_number)!;
        _consentRow = FindViewById(Resource.Id.settings_consent_row)!;
        _consent = FindViewById<TextView>(Resource.Id.settings_consent)!;
        _healthInfo = FindViewById<TextView>(Resource.Id.settings_health_info)!;
        _privacyPolicy = FindViewById<TextView>(Resource.Id.settings_privacy_policy)!;
        _terms = FindViewById<TextView>(Resource.Id.settings_terms)!;
        _appVersion = FindViewById<TextView>(Resource.Id.settings_app_version)!;
    }

    protected override void SetupReactiveSubscriptions(SettingsViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // Set before the commands are bound, because ChangeCoordinateFormat can only run with a
        // delegate; dropped on deactivation so the kept view model does not hold this activity.
        viewModel.SettingViewDelegate = this;
        // Disposable.Create turns the reset into an action run once when disp is disposed, so each
        // activation sets the delegate and its end clears it.
        Disposable.Create(() => viewModel.SettingViewDelegate = null).DisposeWith(disp);

        // A null Phone shows the no-phone text. The next binding hides the remove button in the
        // same case, so there is never a remove action without a number.
        this.OneWayBind(viewModel, vm => vm.Phone, v => v._phone.Text,
                phone => phone ?? GetString(Resource.String.settings_no_phone))
            .DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.Phone, v => v._removePhone.Visibility,
                phone => phone is null ? ViewStates.Gone : ViewStates.Visible)
            .DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.AppVersion, v => v._appVersion.Text)
            .DisposeWith(disp);
        // The converter is GetFormatName, so the row shows the localized name of the current
        // format.
        this.OneWayBind(viewModel, vm => vm.CoordinateFormat, v => v._coordinateFormat.Text, GetFormatName)
            .DisposeWith(disp);
        // e.g. "110 / 113 / 112" for fire, health and police.
        this.OneWayBind(viewModel, vm => vm.EmergencyNumbers, v => v._customNumber.Text,
                n => n is null ? string.Empty : $"{n.FireNumber} / {n.HealthNumber} / {n.PoliceNumber}")
            .DisposeWith(disp);
        // GetConsentText maps each consent state, including null, to one of three strings.
        this.OneWayBind(viewModel, vm => vm.ConsentAgreed, v => v._consent.Text, GetConsentText)
            .DisposeWith(disp);
        // While the flag is false the row is Gone, so it takes no space and cannot be tapped.
        this.OneWayBind(viewModel, vm => vm.CustomNumber, v => v._customNumberRow.Visibility,
                show => show ? ViewStates.Visible : ViewStates.Gone)
            .DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.HealthInfo, v => v._healthInfo.Visibility,
                show => show ? ViewStates.Visible : ViewStates.Gone)
            .DisposeWith(disp);

        this.BindCommand(viewModel, vm => vm.RemovePhone, v => v._removePhone)
            .DisposeWith(disp);
        // The current format goes along as the command's parameter on each tap.
        this.BindCommand(viewModel, vm => vm.ChangeCoordinateFormat, v => v._coordinateFormatRow, vm => vm.CoordinateFormat)
            .DisposeWith(disp);
        // Likewise, the current emergency numbers go along with a tap on the custom-number row;
        // they may be null, as the text binding above allows.
        this.BindCommand(viewModel, vm => vm.ChangeEmergencyNumbers, v => v._customNumberRow, vm => vm.EmergencyNumbers)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.UpdateConsent, v => v._consentRow)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.PrivacyPolicy, v => v._privacyPolicy)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.Terms, v => v._terms)
            .DisposeWith(disp);
        // The hidden sections open after two taps on the version and on the phone header.
        this.BindCommand(viewModel, vm => vm.ShowCustomNumber, v => v._appVersion)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.ShowHealthInfo, v => v._phoneHeader)
            .DisposeWith(disp);
    }

    /// <summary>
    /// Completes with true for the positive button and false for the negative one or any other
    /// dismissal; TrySetResult lets only the first of these outcomes count.
    /// </summary>
    public Task<bool> RemoveNumberDialogAsync()
    {
        var result = new TaskCompletionSource<bool>();

        var dialog = new MaterialAlertDialogBuilder(this)
            .SetTitle(Resource.String.settings_remove_phone_title)
            .SetMessage(Resource.String.settings_remove_phone_message)
            .SetPositiveButton(Resource.String.settings_remove_phone_yes, (_, _) => result.TrySetResult(true))
            .SetNegativeButton(Resource.String.settings_remove_phone_no, (_, _) => result.TrySetResult(false))
            .Create();
        // Back or a tap outside counts as no; after a button this does nothing.
        dialog.WhenDismissed().Subscribe(_ => result.TrySetResult(false));
        dialog.Show();

        // Returned while the dialog is still open, so the caller's await lasts until the user
        // answers.
        return result.Task;
    }

    /// <summary>
    /// Offers every format as a single-choice list and completes with the chosen one, or with null
    /// on Cancel, back or a tap outside; tapping the already checked item still returns it.
    /// </summary>
    public Task<CoordinateFormat?> ChangeCoordinateFormatAsync(CoordinateFormat current, Location? lastLocation)
    {
        var result = new TaskCompletionSource<CoordinateFormat?>();
        // Resolved from the container on each call; only used when a last location exists.
        var coordinateService = IoCProvider.GetRequiredService<CoordinateService>();

        // Each choice shows its name and, when a position is known, that position in the format.
        var items = Formats
            .Select(format =>
            {
                var name = GetFormatName(format);
                if (lastLocation is null)
                    return name;

                var description = coordinateService.GetFormattedCoordinateDescription(format, lastLocation.Latitude, lastLocation.Longitude);
                return $"{name}\n{description.LatitudeDescription}, {description.LongitudeDescription}";
            })
            .ToArray();

        // Declared before the dialog is built so the item handler can capture it; the handler only
        // runs after Create has assigned it, so the ! holds.
        AndroidX.AppCompat.App.AlertDialog? dialog = null;
        // Array.IndexOf below picks the checked item; -1, for a value not in Formats, leaves none
        // checked.
        dialog = new MaterialAlertDialogBuilder(this)
            .SetTitle(Resource.String.settings_coordinate_format_title)
            .SetSingleChoiceItems(items, Array.IndexOf(Formats, current), (_, e) =>
            {
                // e.Which is the tapped item's index, the same index into Formats that the items
                // came from.
                result.TrySetResult(Formats[e.Which]);
                // Dismissing fires the WhenDismissed handler below, whose TrySetResult(null) then
                // does nothing because a result is already set.
                dialog!.Dismiss();
            })
            .SetNegativeButton(Resource.String.settings_cancel, (_, _) => result.TrySetResult(null))
            .Create();
        // Covers back and taps outside; after a choice or Cancel it changes nothing.
        dialog.WhenDismissed().Subscribe(_ => result.TrySetResult(null));
        dialog.Show();

        return result.Task;
    }

    /// <summary>
    /// Every value not named here, whatever it is, falls to the ddm string.
    /// </summary>
    private string GetFormatName(CoordinateFormat format) =>
        GetString(format switch
        {
            CoordinateFormat.DD => Resource.String.settings_coordinate_format_dd,
            CoordinateFormat.DMS => Resource.String.settings_coordinate_format_dms,
            CoordinateFormat.Words => Resource.String.settings_coordinate_format_words,
            _ => Resource.String.settings_coordinate_format_ddm
        });

    /// <summary>
    /// True and False pick the given or refused text; null and any other value show not set.
    /// </summary>
    private string GetConsentText(ConsentAgreed? consentAgreed) =>
        GetString(consentAgreed switch
        {
            ConsentAgreed.True => Resource.String.settings_consent_given,
            ConsentAgreed.False => Resource.String.settings_consent_refused,
            _ => Resource.String.settings_consent_not_set
        });
}
