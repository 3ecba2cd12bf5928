/*
 * Lets the user edit three emergency numbers, shown as tappable text views that mirror strings on
 * EmergencyNumbersViewModel. The view model pushes values one way into the views. A tap opens a
 * Material dialog with a numeric field prefilled from the tapped view. Confirming writes the
 * entered text back to the matching view-model property and to the view. Each dialog owns its own
 * CompositeDisposable for the text-change subscription that enables or disables its OK button.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Dialog;
using Priralin.Core.ViewModels.Settings;
using Priralin.Droid.Util;
using Java.Lang;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;
using static Android.Views.ViewGroup;
using Exception = Java.Lang.Exception;

namespace Priralin.Droid.Activities.Settings;

[Activity(
    Label = "@string/customnumber_title",
    ScreenOrientation = ScreenOrientation.Portrait,
    WindowSoftInputMode = SoftInput.AdjustResize)]
public class EmergencyNumbersActivity : BaseActivity<EmergencyNumbersViewModel>
{
    private TextView _customNumber = null!;
    private TextView _customNumber110Pref = null!;
    private TextView _customNumber112Pref = null!;
    private TextView _customNumber113Pref = null!;

    protected override int ContentViewId => Resource.Layout.activity_settings_emergencynumber;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        _customNumber = this.FindViewById<TextView>(Resource.Id.customNumber)!;
        _customNumber110Pref = this.FindViewById<TextView>(Resource.Id.customnumber110)!;
        _customNumber112Pref = this.FindViewById<TextView>(Resource.Id.customnumber112)!;
        _customNumber113Pref = this.FindViewById<TextView>(Resource.Id.customnumber113)!;

        // This view is hidden at startup and is not one of the three views UpdateCustomNumber
        // matches.
        _customNumber.Visibility = ViewStates.Gone;
    }

    protected override void SetupReactiveSubscriptions(CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(disp);

        // Each click is mapped to the tapped view itself, so one dialog routine serves all three
        // entries and later knows which one to update.
        _customNumber110Pref
            .WhenClick()
            .Select(_ => _customNumber110Pref)
            .Subscribe(ChangeCustomNumberValue)
            .DisposeWith(disp);

        _customNumber113Pref
            .WhenClick()
            .Select(_ => _customNumber113Pref)
            .Subscribe(ChangeCustomNumberValue)
            .DisposeWith(disp);

        _customNumber112Pref
            .WhenClick()
            .Select(_ => _customNumber112Pref)
            .Subscribe(ChangeCustomNumberValue)
            .DisposeWith(disp);
    }

    protected override void SetupReactiveSubscriptions(EmergencyNumbersViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // The 110 view shows FireNumber, the 113 view HealthNumber and the 112 view PoliceNumber,
        // the same pairing UpdateCustomNumber writes back through.
        this
            .OneWayBind(viewModel, vm => vm.FireNumber, v => v._customNumber110Pref.Text)
            .DisposeWith(disp);
        this
            .OneWayBind(viewModel, vm => vm.HealthNumber, v => v._customNumber113Pref.Text)
            .DisposeWith(disp);
        this
            .OneWayBind(viewModel, vm => vm.PoliceNumber, v => v._customNumber112Pref.Text)
            .DisposeWith(disp);
    }

    private void ChangeCustomNumberValue(TextView textView)
    {
        // Holds only this dialog's text-change subscription; both button handlers dispose it when
        // the dialog closes through them.
        var disp = new CompositeDisposable();

        var titleText = this.Resources!.GetString(Resource.String.customnumber_alertdialog_title);
        var cancelText = this.Resources.GetString(Resource.String.customnumber_alertdialog_cancelbutton);
        var infoText = this.Resources.GetString(Resource.String.customnumber_alertdialog_message);
        var okText = this.Resources.GetString(Resource.String.customnumber_alertdialog_okbutton);
        var hintText = this.Resources.GetString(Resource.String.customnumber_alertdialog_hint);

        var builder = new MaterialAlertDialogBuilder(this);
        builder.SetTitle(titleText);
        builder.SetMessage(infoText);

        // The field starts with the tapped view's current text and uses a numeric keyboard.
        var numberEditText = new EditText(this)
        {
            Hint = hintText,
            InputType = InputTypes.ClassNumber,
            Text = textView.Text
        };

        // Horizontal padding of 20 dp, converted by PxFromDp and rounded to a whole pixel count.
        var padding = (int)System.Math.Round(PxFromDp(this, 20));

        // Wrapping the field in a padded FrameLayout insets it from the dialog edges, which a bare
        // EditText passed to SetView would not get.
        var parent = new FrameLayout(this);
        parent.SetPadding(padding, 0, padding, 0);
        parent.AddView(numberEditText);

        builder.SetView(parent);

        builder.SetNegativeButton(cancelText, (_, _) =>
        {
            SoftKeyBoardUtils.HideSoftKeyboard(this, numberEditText);
            disp.Dispose();
        });

        builder.SetPositiveButton(okText, (_, _) =>
        {
            SoftKeyBoardUtils.HideSoftKeyboard(this, numberEditText);
            // A null Text is stored as an empty string.
            UpdateCustomNumber(textView, numberEditText.Text ?? string.Empty);
            disp.Dispose();
        });

        // The dialog is shown before the subscription below because an AlertDialog's buttons exist
        // only once it has been shown, and GetButton would otherwise return null.
        var dialog = builder.Create();
        dialog.Show();

        numberEditText
            .WhenTextChanged()
            .Subscribe(e =>
            {
                var text = e.Text?.ToString();
                var button = dialog.GetButton((int)DialogButtonType.Positive);

                // OK is enabled only for non-empty text that differs from the current value. With
                // "112" shown, typing "1120" enables it, while going back to "112" or clearing the
                // field disables it.
                var value = !string.IsNullOrEmpty(text) && textView.Text != text;

                button.Enabled = value;
            })
            .DisposeWith(disp);
    }

    /// <summary>
    /// The view is matched by reference to choose the view-model property to assign.
    /// </summary>
    private void UpdateCustomNumber(TextView textView, string text)
    {
        if (textView == _customNumber110Pref)
            ViewModel.FireNumber = text;
        else if (textView == _customNumber113Pref)
            ViewModel.HealthNumber = text;
        else if (textView == _customNumber112Pref)
            ViewModel.PoliceNumber = text;

        // The view text is set directly as well, so the view shows the new value even when none of
        // the three properties was assigned.
        textView.Text = text;
    }
}
