/*
 * Runs the verification-code page of registration. Views are looked up once in SetupUserInterface.
 * Each SetupReactiveSubscriptions call then ties them to the view model, and every subscription is
 * added to disp so they all end together. The typed code becomes the parameter of RegisterPhone,
 * and the field stays locked while that command runs.
 */
using System;
using System.Reactive.Disposables;
using Android.Views;
using Android.Widget;
using Priralin.Core.ViewModels.Main.Registration;
using Priralin.Droid.Util;
using ReactiveUI;

namespace Priralin.Droid.Activities.Main.Registration;

/// <summary>
/// Last onboarding page: the code sent by SMS is typed (or filled in when read automatically) and
/// sent; back returns to the phone page.
/// </summary>
public class VerificationCodePageFragment : BaseTopMainFragment<VerificationCodePageViewModel> {
    /// <summary>
    /// These stay null until SetupUserInterface runs; the subscriptions dereference them with !, so
    /// they rely on it having run first.
    /// </summary>
    private LoadingViewHelper? _loadingViewHelper;
    private EditText? _codeEditText;
    private Button? _sendButton;
    private Button? _backButton;

    protected override bool IsViewModelRegisterRequired => false;

    protected override int LayoutId => Resource.Layout.fragment_main_register_code;

    protected override void SetupUserInterface(View view) {
        base.SetupUserInterface(view);

        _loadingViewHelper = new LoadingViewHelper(view.FindViewById(Resource.Id.loading_include)!);
        _codeEditText = view.FindViewById<EditText>(Resource.Id.code_edit_text);
        _sendButton = view.FindViewById<Button>(Resource.Id.send_code_button);
        _backButton = view.FindViewById<Button>(Resource.Id.back_button);
    }

    protected override void SetupReactiveSubscriptions(VerificationCodePageViewModel viewModel, CompositeDisposable disp) {
        base.SetupReactiveSubscriptions(viewModel, disp);

        _loadingViewHelper!.SetupReactiveSubscriptions(viewModel, disp);

        // The keyboard closes while the code is checked, and the field is locked until it is done.
        viewModel.RegisterPhone
            .IsExecuting
            .Subscribe(isExecuting => {
                // The keyboard is hidden only when the command starts; nothing reopens it when the
                // command ends.
                if (isExecuting)
                    SoftKeyBoardUtils.HideSoftKeyboard(Context!, _codeEditText!);

                _codeEditText!.Enabled = !isExecuting;
            })
            .DisposeWith(disp);

        // Two-way: typing updates Code, and a Code set on the view model appears in the field.
        this.Bind(viewModel, vm => vm.Code, v => v._codeEditText!.Text)
            .DisposeWith(disp);
        this.OneWayBind(viewModel, vm => vm.ShowBack, v => v._backButton!.Visibility,
                show => show ? ViewStates.Visible : ViewStates.Gone)
            .DisposeWith(disp);

        // Each tap passes the Code value of that moment as the command's parameter.
        this.BindCommand(viewModel, vm => vm.RegisterPhone, v => v._sendButton, vm => vm.Code)
            .DisposeWith(disp);
        this.BindCommand(viewModel, vm => vm.GoBack, v => v._backButton)
            .DisposeWith(disp);
    }
}
