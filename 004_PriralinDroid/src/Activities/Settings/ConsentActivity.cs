/*
 * Shows a consent screen where the user opts in to email and SMS contact, mirroring a
 * ConsentViewModel. SetupUserInterface looks up the views, creates the loading helper and sizes
 * the video frame. The view-model overload of SetupReactiveSubscriptions uses that helper, so
 * SetupUserInterface must run first. The checkboxes and the email text are bound both ways, and
 * the three buttons run view-model commands. The consent state flows one way into a private
 * property whose setter rebuilds the button row.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Priralin.Core.ViewModels.Settings;
using Priralin.Core.Models;
using Priralin.Droid.Util;
using Microsoft.Maui.Devices;
using ReactiveUI;
using Tormelia.Droid.Extended.Extensions;
using static Android.Views.ViewGroup;

namespace Priralin.Droid.Activities.Settings;

[Activity(
    Label = "@string/consent_activity_title",
    ScreenOrientation = ScreenOrientation.Portrait,
    WindowSoftInputMode = SoftInput.AdjustResize)]
public class ConsentActivity : BaseActivity<ConsentViewModel>
{
    private LoadingViewHelper? _loadingViewHelper;
    private Button _okButton = null!;
    private Button _cancelButton = null!;
    private CheckBox _email = null!;
    private CheckBox _sms = null!;
    private EditText _emailAddress = null!;
    private Button _readMore = null!;
    private FrameLayout _videoViewFrame = null!;
    private ImageView _infoImageview = null!;
    private TextView _agreeInfo = null!;
    private LinearLayout _viewButtons = null!;

    /// <summary>
    /// Backing field for the bound consent state; it starts at the enum's default value.
    /// </summary>
    private ConsentAgreed _consentAgreed;
    private ConsentAgreed ConsentAgreed
    {
        get => _consentAgreed;
        // Runs UpdateUI only when the value changes, so repeated emissions of the same state do
        // nothing. A first bound value equal to the field's default also skips UpdateUI and leaves
        // the layout as inflated.
        set
        {
            if (_consentAgreed == value)
                return;

            _consentAgreed = value;
            UpdateUI(value);
        }
    }

    protected override int ContentViewId => Resource.Layout.activity_consent;

    protected override void SetupUserInterface(Bundle? savedInstanceState)
    {
        base.SetupUserInterface(savedInstanceState);

        var display = DeviceDisplay.MainDisplayInfo;

        // Width of the main display, used below to give the video frame a 16:9 height.
        var width = display.Width;

        var loadingIndicator = FindViewById<ProgressBar>(Resource.Id.loading_indicator)!;
        var loadingIndicatorContainer = FindViewById<RelativeLayout>(Resource.Id.loading_indicator_container)!;
        _loadingViewHelper = new LoadingViewHelper(loadingIndicator, loadingIndicatorContainer);
        _viewButtons = FindViewById<LinearLayout>(Resource.Id.view_buttons)!;
        _sms = FindViewById<CheckBox>(Resource.Id.check_sms)!;
        _email = FindViewById<CheckBox>(Resource.Id.check_email)!;
        _emailAddress = FindViewById<EditText>(Resource.Id.edit_email)!;
        _readMore = FindViewById<Button>(Resource.Id.button_read_more)!;
        _agreeInfo = FindViewById<TextView>(Resource.Id.able_agree_information)!;
        _okButton = FindViewById<Button>(Resource.Id.button_ok)!;
        _cancelButton = FindViewById<Button>(Resource.Id.button_cancel)!;
        _videoViewFrame = FindViewById<FrameLayout>(Resource.Id.videoview_frame)!;
        _infoImageview = FindViewById<ImageView>(Resource.Id.infoImageview)!;

        // The cast assumes the frame sits in a LinearLayout; any other layout params type would
        // throw InvalidCastException here.
        var videoLayoutParams = (LinearLayout.LayoutParams)_videoViewFrame.LayoutParameters!;
        // For a width of 1080: 1080 / 16 * 9 = 607.5, which the int cast truncates to 607.
        var height = (width / 16d) * 9d;
        videoLayoutParams.Height = (int)height;

        // Reassigning the params object is what makes the frame pick up the new height on the next
        // layout pass.
        _videoViewFrame.LayoutParameters = videoLayoutParams;
    }

    protected override void SetupReactiveSubscriptions(CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(disp);

        // Ticking the email box opens the keyboard on the address field and unticking closes it;
        // this subscription does not depend on the view model.
        _email
            .WhenCheckedChanged()
            .Subscribe(e =>
            {
                if (!e.IsChecked)
                {
                    SoftKeyBoardUtils.HideSoftKeyboard(this, _emailAddress);
                    return;
                }

                SoftKeyBoardUtils.ShowSoftKeyboard(this, _emailAddress);
            })
            .DisposeWith(disp);
    }

    protected override void SetupReactiveSubscriptions(ConsentViewModel viewModel, CompositeDisposable disp)
    {
        base.SetupReactiveSubscriptions(viewModel, disp);


        // The null-forgiving operator relies on SetupUserInterface having already created the
        // helper.
        _loadingViewHelper!.SetupReactiveSubscriptions(viewModel, disp);

        // IsExecuting emits false as well as true; only the start of a registration closes the
        // keyboard.
        viewModel.RegisterEmailSMS.IsExecuting
            .Where(i => i)
            .Subscribe(_ => SoftKeyBoardUtils.HideSoftKeyboard(this, _emailAddress))
            .DisposeWith(disp);

        // Each new PromoImage value starts a fresh Glide load into the info image.
        viewModel
            .WhenAnyValue(vm => vm.PromoImage)
            .Subscribe(img => Glide.With(this)
                .Load(img)
                .Into(_infoImageview))
            .DisposeWith(disp);

        // The binding targets the private property rather than a widget, so every change passes
        // through its setter and UpdateUI.
        this
            .OneWayBind(viewModel, vm => vm.ConsentAgreed, v => v.ConsentAgreed)
            .DisposeWith(disp);

        // The address field is visible only while ConsentEmail is true. ConsentEmail is also bound
        // two-way to the email checkbox below, so ticking the box reveals the field.
        this
            .OneWayBind(viewModel,
                vm => vm.ConsentEmail, v => v._emailAddress.Visibility,
                c => c ? ViewStates.Visible : ViewStates.Gone)
            .DisposeWith(disp);

        this
            .Bind(viewModel, vm => vm.ConsentSMS, v => v._sms.Checked)
            .DisposeWith(disp);
        this
            .Bind(viewModel, vm => vm.Email, v => v._emailAddress.Text)
            .DisposeWith(disp);
        this
            .Bind(viewModel, vm => vm.ConsentEmail, v => v._email.Checked)
            .DisposeWith(disp);

        // ReactiveUI's BindCommand also ties each button's Enabled state to the command's
        // CanExecute.
        this
            .BindCommand(viewModel, vm => vm.RegisterEmailSMS, v => v._okButton)
            .DisposeWith(disp);
        this
            .BindCommand(viewModel, vm => vm.ReadMore, v => v._readMore)
            .DisposeWith(disp);
        this
            .BindCommand(viewModel, vm => vm.Cancel, v => v._cancelButton)
            .DisposeWith(disp);

    }

    private void UpdateUI(ConsentAgreed consentAgreed)
    {
        // NA hides the whole button row and returns early, so the texts, cancel visibility
        // and margin keep whatever the previous state set.
        if (consentAgreed == ConsentAgreed.NA) {
            _viewButtons!.Visibility = ViewStates.Gone;
            return;
        }

        // The OK text and the info text switch between agree wording and logged-in wording. The
        // cancel button only appears for NotSet.
        _okButton!.Text = GetOkButtonText(consentAgreed);
        _agreeInfo!.Text = GetAgreeInfoText(consentAgreed);
        _cancelButton!.Visibility = consentAgreed == ConsentAgreed.NotSet ? ViewStates.Visible : ViewStates.Gone;
        // In the NotSet state the cancel button sits below OK, so OK needs no bottom margin;
        // otherwise OK is alone and reuses its left margin as bottom spacing.
        if (_okButton.LayoutParameters is MarginLayoutParams layoutParams)
            layoutParams.BottomMargin = consentAgreed == ConsentAgreed.NotSet ? 0 : layoutParams.LeftMargin;
    }

    /// <summary>
    /// NotSet shows the agree wording; every other state that reaches this method shows the
    /// logged-in wording.
    /// </summary>
    private string GetOkButtonText(ConsentAgreed consentAgreed) =>
        GetString(
            consentAgreed == ConsentAgreed.NotSet
                ? Resource.String.consent_ok_agree
                : Resource.String.consent_ok_loggedin
        );

    /// <summary>
    /// Makes the same NotSet choice as GetOkButtonText, applied to the explanatory text above the
    /// buttons.
    /// </summary>
    private string GetAgreeInfoText(ConsentAgreed consentAgreed) =>
        GetString(
            consentAgreed == ConsentAgreed.NotSet
                ? Resource.String.consent_agree
                : Resource.String.consent_agree_loggedin
        );
}
