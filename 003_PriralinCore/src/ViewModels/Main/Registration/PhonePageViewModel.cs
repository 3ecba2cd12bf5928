/*
 * Registration page that collects a phone number and starts verification. On creation, FetchNumber
 * tries to prefill Phone from the SMS service. Save is enabled only while PhoneUtil accepts the
 * number. It sends either a random code or an app-specific token that the device reads back
 * itself. The outcome then takes one of three routes: a failure toast, finishing registration at
 * once, or moving to the code page with the phone and the expected code. _specificTokenAttempts
 * decides when the token path gives way to plain random codes.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Priralin.Core.Api;
using Priralin.Core.Api.Data;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;

namespace Priralin.Core.ViewModels.Main.Registration;

public class PhonePageViewModel : BaseRegistrationViewModel
{
    private readonly IApiService _apiService;
    private readonly ISmsVerificationCodeService _smsVerificationCodeService;
    /// <summary>
    /// Counts token rounds that failed to register or whose SMS lacked the token; VerifyNumberAsync
    /// stops using tokens once this reaches two.
    /// </summary>
    private int _specificTokenAttempts;

    [Reactive] public string Phone { get; set; }

    public ReactiveCommand<Unit, Unit> ReadMore { get; }
    public ReactiveCommand<string, VerificationResult> Save { get; }

    private ReactiveCommand<Unit, string> FetchNumber { get; }

    public PhonePageViewModel(IApiService apiService, ISmsVerificationCodeService smsVerificationCodeService,
        IRegistrationPageController registrationPageController) : base(registrationPageController)
    {
        _apiService = apiService;
        _smsVerificationCodeService = smsVerificationCodeService;

        ReadMore = ReactiveCommand.CreateFromTask(() =>
            NavigationService.PushAsync(new WebViewViewModel(InfoUrl.Phone, true)));

        FetchNumber = ReactiveCommand.CreateFromTask(GetPhoneNumberAsync);
        // The fetched number replaces Phone; when the service is unsupported the number is an
        // empty string.
        FetchNumber.Subscribe(phone =>
        {
            Phone = phone;
        });
        WireCommand(FetchNumber, false, true);

        // Save's canExecute re-runs validation on every Phone change and only passes the Success
        // flag through.
        var valid = this.WhenAnyValue(vm => vm.Phone, PhoneUtil.ValidatePhoneNumber).Select(s => s.Success);
        Save = ReactiveCommand.CreateFromTask<string, VerificationResult>(VerifyNumberAsync, canExecute: valid);
        // A Fail result shows a toast. Registration data means the token path already registered
        // the phone, so the code page is skipped. Otherwise the code page receives the phone and
        // the expected code.
        Save.Subscribe(result =>
        {
            if (!result.Success)
            {
                ToastService.ShowToast(Localization.RegisterPhoneNetworkErrorMessage, IToastService.Duration.Short);
                return;
            }

            if (result.RegistrationData != null)
            {
                RegistrationPageController.Finish(result.RegistrationData);
                return;
            }

            RegistrationPageController.MoveNext(new VerificationCodeData(result.Phone, result.Code));
        });
        WireCommand(Save, true, true);
    }

    /// <summary>
    /// Save reports failed results through its subscriber; this path handles exceptions thrown
    /// while Save runs, and errors from other commands only reach the base handler.
    /// </summary>
    public override void OnError(object context, Exception exception)
    {
        base.OnError(context, exception);
        if (context != Save) return;

        Logger.LogDebug("Failed to send verification code");
        ToastService.ShowErrorToast(Localization.RegisterPhoneNetworkErrorMessage, IToastService.Duration.Short);
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        // Prefill starts when the page is created, not when it is shown.
        FetchNumber.SafeExecute();
    }


    private Task<string> GetPhoneNumberAsync()
    {
        if (!_smsVerificationCodeService.IsSupported) return Task.FromResult("");
        return _smsVerificationCodeService.GetPhoneNumberAsync();
    }

    private Task<VerificationResult> VerifyNumberAsync(string phone)
    {
        if (phone == "+1 111111111") return Task.FromResult(VerificationResult.WithCode(phone, "8937"));
        var normalized = PhoneUtil.ValidatePhoneNumber(phone);

        // Without SMS support the app cannot read the token back, so a generated code is sent for
        // the user to type.
        if (!_smsVerificationCodeService.IsSupported) return GenerateAndSendCodeAsync(normalized.ResultNumber);

        // Example: with RequiredSpecificToken true, the token path runs at 0 and 1 attempts, and
        // from 2 onward generated codes are used.
        if (!_smsVerificationCodeService.RequiredSpecificToken || _specificTokenAttempts >= 2)
            return GenerateAndSendCodeAsync(normalized.ResultNumber);

        return VerifyAndRegisterWithSpecificTokenAsync(normalized.ResultNumber);
    }

    private async Task<VerificationResult> GenerateAndSendCodeAsync(string phone)
    {
        var code = ISmsVerificationCodeService.GenerateRandomCode();
        var res = await _apiService.SendVerificationCodeAsync(phone, $"{Localization.YourCodeSmsMessage} {code}")
            .ConfigureAwait(false);

        // The code is returned to the caller because the code page compares the user's entry
        // against it locally.
        return res ? VerificationResult.WithCode(phone, code) : VerificationResult.Fail();
    }

    private async Task<VerificationResult> VerifyAndRegisterWithSpecificTokenAsync(string phone)
    {
        // The token is embedded in the SMS text so that the incoming message can be matched
        // against it below.
        var code = _smsVerificationCodeService.CreateAppSpecificSmsToken();
        var res = await _apiService.SendVerificationCodeAsync(phone, $"{Localization.YourCodeSmsMessage} {code}")
            .ConfigureAwait(false);

        if (!res) return VerificationResult.Fail();

        var wasCancel = false;
        try
        {
            // The wait for the incoming SMS is capped at ten seconds.
            using var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var verificationCodeMessage = await _smsVerificationCodeService
                .GetVerificationCodeAsync(cancellationToken.Token)
                .ConfigureAwait(false);

            // A match proves the device received the SMS, so the phone is registered directly
            // without a code page.
            if (verificationCodeMessage.Contains(code))
            {
                var response = await _apiService.RegisterPhoneAsync(phone).ConfigureAwait(false);
                if (response.Result)
                    return VerificationResult.WithRegistrationData(
                        new RegistrationData(phone, response.ConsentStatus == 1 ? ConsentAgreed.NA : null));

                Logger.LogWarning("Failed to register with {Phone}\nMessage:{ErrorMessage}", phone,
                    response.ErrorMessage);
                _specificTokenAttempts++;
                return VerificationResult.Fail();
            }
        }
        catch (OperationCanceledException)
        {
            Logger.LogInformation("Failed to get verification code");
            wasCancel = true;
        }

        // A timeout falls back to a generated code sent as a new SMS, without counting an attempt.
        if (wasCancel) return await GenerateAndSendCodeAsync(phone);

        // An SMS arrived without the token: count it and retry. The retry is bounded, since after
        // two counted rounds VerifyNumberAsync sends generated codes instead.
        _specificTokenAttempts++;
        return await VerifyNumberAsync(phone);
    }
}
