/*
 * Page where the user confirms the SMS code. Prepare takes the phone and expected code, resets
 * state and, when supported, listens for the incoming SMS so the code can be filled in and
 * submitted automatically. RegisterPhone compares the code locally. A match registers the phone
 * through the API and finishes registration. Wrong codes are counted, and the second one sends the
 * user back to the phone page. ShowBack appears after a wrong code or after fifteen seconds. The
 * listener's cancellation source is shared with GoBackInternal and OnDestroy, which cancel it.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Priralin.Core.Api;
using Priralin.Core.Api.Data;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;

namespace Priralin.Core.ViewModels.Main.Registration;

public class VerificationCodePageViewModel : BaseRegistrationViewModel
{
    /// <summary>
    /// Compared with ==, so the return to the phone page happens exactly on the second wrong code.
    /// </summary>
    private const int MaxAttempts = 2;
    private readonly IApiService _apiService;

    private readonly ISmsVerificationCodeService _smsVerificationCodeService;
    /// <summary>
    /// Empty data keeps _data.Code readable before Prepare runs.
    /// </summary>
    private VerificationCodeData _data = new("", "");
    private int _attempts;
    /// <summary>
    /// Non-null only while the SMS listener is running.
    /// </summary>
    private CancellationTokenSource _cancellationVerificationCode;

    [Reactive] public string Code { get; set; }
    [Reactive] public bool ShowBack { get; private set; }

    public ReactiveCommand<string, (RegistrationData, bool)> RegisterPhone { get; }
    public ReactiveCommand<Unit, Unit> GoBack { get; }

    private ReactiveCommand<Unit, string> FetchVerificationCode { get; }

    public VerificationCodePageViewModel(IApiService apiService, ISmsVerificationCodeService smsVerificationCodeService,
        IRegistrationPageController registrationPageController) : base(registrationPageController)
    {
        _apiService = apiService;
        _smsVerificationCodeService = smsVerificationCodeService;

        var valid = this.WhenAnyValue(vm => vm.Code, code => !string.IsNullOrEmpty(code));

        RegisterPhone = ReactiveCommand.CreateFromTask<string, (RegistrationData, bool)>(RegisterPhoneAsync, valid);
        RegisterPhone.Subscribe(result =>
        {
            // The tuple holds registration data on success and a flag that asks to return to the
            // phone page.
            var (data, toPhone) = result;
            if (data != null)
            {
                Logger.LogInformation("Registered {DataPhone} successfully", data.Phone);
                RegistrationPageController.Finish(data);
            }
            else if (toPhone)
            {
                Logger.LogInformation("Pin enter {Attempts} going back to phone page", _attempts);
                GoBackInternal();
            }
            else
            {
                // After the first wrong code the back option appears.
                ShowBack = _attempts > 0;
            }
        });
        WireCommand(RegisterPhone, true, true);

        FetchVerificationCode = ReactiveCommand.CreateFromTask(GetVerificationCodeAsync);
        FetchVerificationCode.Subscribe(code =>
        {
            // Only an SMS text equal to the expected code is used; null from a cancelled listen is
            // ignored.
            if (code != _data?.Code) return;
            Code = code;
            RegisterPhone.SafeExecute(Code);
        });
        WireCommand(FetchVerificationCode, false, true);

        GoBack = ReactiveCommand.Create(GoBackInternal);
    }

    public override void Prepare(object args)
    {
        base.Prepare(args);
        // args must be a VerificationCodeData, otherwise the cast throws.
        _data = (VerificationCodeData)args;
        _attempts = 0;
        Code = "";
        ShowBack = false;
        
        if (_smsVerificationCodeService.IsSupported)
            FetchVerificationCode.SafeExecute();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Stops any pending SMS listen when the page is destroyed.
        _cancellationVerificationCode?.Cancel();
    }

    protected override void SetupReactiveSubscriptions(System.Reactive.Disposables.CompositeDisposable disposable)
    {
        base.SetupReactiveSubscriptions(disposable);
        // The back option appears after fifteen seconds even if no code was tried.
        Observable.Timer(TimeSpan.FromSeconds(15), RxApp.MainThreadScheduler)
            .Subscribe(_ => ShowBack = true)
            .DisposeWith(disposable);
    }

    private void GoBackInternal()
    {
        _cancellationVerificationCode?.Cancel();
        // Cleared so that a later cancel does not hit a source that is no longer in use.
        _cancellationVerificationCode = null;
        RegistrationPageController.MoveBack();
    }

    private async Task<string> GetVerificationCodeAsync()
    {
        try
        {
            // A new source is created for each listen; it has no timeout, so the listen ends only
            // when cancelled or when an SMS arrives.
            _cancellationVerificationCode = new CancellationTokenSource();
            return await _smsVerificationCodeService.GetVerificationCodeAsync(_cancellationVerificationCode.Token);
        }
        catch (OperationCanceledException e)
        {
            Logger.LogDebug(e, "Verification SMS code was cancel");
        }
        finally
        {
            // Cleared on success as well as on cancellation.
            _cancellationVerificationCode = null;
        }

        return null;
    }

    private async Task<(RegistrationData, bool)> RegisterPhoneAsync(string code)
    {
        // Example with expected code "1234": entering "1243" sets attempts to 1 and returns (null,
        // false), which shows Back; a second wrong code sets attempts to 2 and returns (null,
        // true), which goes back.
        if (code != _data.Code)
        {
            _attempts++;

            return (null, _attempts == MaxAttempts);
        }

        var response = await _apiService.RegisterPhoneAsync(_data.Phone).ConfigureAwait(false);
        // An API failure returns (null, false), which leaves the user on this page.
        return response.Result
            ? (new RegistrationData(_data.Phone, response.ConsentStatus == 1 ? ConsentAgreed.NA : null), false)
            : (null, false);
    }
}
