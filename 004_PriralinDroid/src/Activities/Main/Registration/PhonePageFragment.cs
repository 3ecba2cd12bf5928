/*
 * Shows the registration page where the user enters a phone number: the text field is two-way
 * bound to the view model's Phone, the save button runs Save with the current number, and a
 * loading helper reacts to the same view model. While Save runs, the keyboard is hidden and the
 * field is disabled, so the number cannot be edited mid-save.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Priralin.Core.ViewModels.Main.Registration;
using Priralin.Droid.Util;
using ReactiveUI;
using Tormelia.Droid.Extended;
using ViewExtensions = Tormelia.Droid.Extended.Extensions.ViewExtensions;

namespace Priralin.Droid.Activities.Main.Registration;

public class PhonePageFragment : BaseFragment<PhonePageViewModel> {
    private LoadingViewHelper? _loadingViewHelper;
    private EditText? _phoneEditText;
    private Button? _readMoreButton;
    private Button? _saveButton;

    protected override bool IsViewModelRegisterRequired => false;
    
    public override View? OnCreateView(LayoutInflater? inflater, ViewGroup? container, Bundle? savedInstanceState) {
        return inflater!.Inflate(Resource.Layout.fragment_main_register_phone, container, false);
    }
    
    protected override void SetupUserInterface(View view) {
        base.SetupUserInterface(view);

        _loadingViewHelper = new LoadingViewHelper(view.FindViewById(Resource.Id.loading_include));
        _phoneEditText = view.FindViewById<EditText>(Resource.Id.phone_edit_text);
        _readMoreButton = view.FindViewById<Button>(Resource.Id.read_more_button);
        _saveButton = view.FindViewById<Button>(Resource.Id.save_button);
    }
    
    protected override void SetupReactiveSubscriptions(PhonePageViewModel viewModel, CompositeDisposable disp) {
        base.SetupReactiveSubscriptions(viewModel, disp);

        // Uses the same disp, so the helper's subscriptions end together with this page's
        // bindings.
        _loadingViewHelper!.SetupReactiveSubscriptions(viewModel, disp);

        viewModel.Save
            .IsExecuting
            .Subscribe(isExecuting => { 
                // Keyboard hiding and focus clearing happen only when Save starts; when it
                // finishes the field is just re-enabled, without regaining focus.
                if (isExecuting) {
                    SoftKeyBoardUtils.HideSoftKeyboard(Context!, _phoneEditText!);
                    _phoneEditText!.ClearFocus();
                }

                _phoneEditText!.Enabled = !isExecuting;
            })
            .DisposeWith(disp);

        // Two-way: typing updates Phone, and changes to Phone rewrite the text.
        this.Bind(viewModel, vm => vm.Phone, v => v._phoneEditText!.Text)
            .DisposeWith(disp);
        
        this.BindCommand(viewModel, vm => vm.ReadMore, v => v._readMoreButton)
            .DisposeWith(disp);
        // The last argument passes the current Phone as the command parameter on each click.
        this.BindCommand(viewModel, vm => vm.Save, v => v._saveButton, vm => vm.Phone)
            .DisposeWith(disp);
    }
    
    
}
