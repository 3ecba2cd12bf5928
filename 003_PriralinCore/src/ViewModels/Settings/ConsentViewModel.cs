/*
 * Drives the screen where the user turns SMS and email consent on or off. The constructor
 * snapshots the stored consent into a record, and the register command is enabled only when the
 * edited checkboxes and email differ from that snapshot and any email entered is well formed.
 * Running the command picks a register or unregister API call from the stored flags and the edited
 * ones, then writes the server's answer back into the shared AppState. A timer started in
 * SetupReactiveSubscriptions cycles the promo image every three seconds.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Priralin.Core.Api;
using Priralin.Core.Api.Data;
using Priralin.Core.Extensions;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Priralin.Core.Utils;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Tormelia.Core.Extended.Extensions;

namespace Priralin.Core.ViewModels.Settings
{
    public class ConsentViewModel : BaseViewModel
    {
        private static readonly string[] PromoImages =
        {
            "http://promo.example/images/info1.jpg",
            "http://promo.example/images/info2.jpg",
            "http://promo.example/images/info3.jpg"
        };

        private readonly AppState _appState;
        private readonly IApiService _apiService;
        private readonly IToastService _toastService;
        private readonly CurrentState _currentState;

        public ConsentViewModel(AppState appState, IApiService apiService, IToastService toastService)
        {
            _appState = appState;
            _apiService = apiService;
            _toastService = toastService;
            // Snapshot of the stored consent at construction, compared with later edits so the
            // register command stays disabled until something changes.
            _currentState = new CurrentState(appState.ConsentSMS, appState.ConsentEmail, appState.Email);

            // The modulo wraps the ever-growing counter onto the array, e.g. 4 % 3 = 1 selects the
            // second image.
            this.WhenAnyValue(vm => vm.CurrentImage, i => i % PromoImages.Length)
                .Select(i => PromoImages[i])
                .ToPropertyEx(this, vm => vm.PromoImage, PromoImages[0]);

            RegisterEmailSMS = ReactiveCommand.CreateFromTask(RegisterEmailSMSAsync, CreateCanExecuteRegister());
            RegisterEmailSMS
                .Subscribe(success =>
                {
                    // A false result means the server rejected the change or UpdateAppState
                    // skipped it; the page stays open so the user can retry.
                    if (!success)
                    {
                        toastService.ShowToast(Localization.RegisterErrorMessage, IToastService.Duration.Long);
                        return;
                    }

                    NavigateBack.SafeExecute();
                });

            WireCommand(RegisterEmailSMS, true);

            // Declining records an explicit False, not NA, before leaving the page.
            Cancel = ReactiveCommand.Create(() => { _appState.ConsentAgreed = ConsentAgreed.False; });
            Cancel.InvokeCommand(NavigateBack);

            ReadMore = ReactiveCommand.CreateFromTask(_ =>
                NavigationService.PushAsync(new WebViewViewModel(InfoUrl.Consent, true)));

            LoadState();
        }

        [Reactive]
        private int CurrentImage { get; set; }

        [Reactive]
        public ConsentAgreed ConsentAgreed { get; private set; }

        [Reactive]
        public bool ConsentEmail { get; set; }

        [Reactive]
        public bool ConsentSMS { get; set; }

        [Reactive]
        public string? Email { get; set; }

        [ObservableAsProperty]
        public string? PromoImage { get; }

        public ReactiveCommand<Unit, Unit> ReadMore { get; }

        public ReactiveCommand<Unit, bool> RegisterEmailSMS { get; }

        public ReactiveCommand<Unit, Unit> Cancel { get; }

        public override void OnError(object context, Exception exception)
        {
            base.OnError(context, exception);
            // Shows the same toast as a false command result when the exception came from the
            // register command.
            if (context == RegisterEmailSMS)
            {
                _toastService.ShowToast(Localization.RegisterErrorMessage, IToastService.Duration.Long);
            }
        }

        protected override void SetupReactiveSubscriptions(CompositeDisposable disposable)
        {
            base.SetupReactiveSubscriptions(disposable);

            // Ticks on the task pool but moves to the main thread before changing CurrentImage,
            // since that change updates the bound PromoImage.
            Observable.Interval(TimeSpan.FromSeconds(3), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => { CurrentImage++; })
                .DisposeWith(disposable);
        }

        private bool UpdateAppState(RegisterEmailSMSResponse response)
        {
            if (!response.Result)
            {
                Logger.LogWarning("Registration failed. Ignore app state update.");
                return false;
            }

            // On the first answer (NA) the response can only switch channels on, and consent
            // becomes True whatever it says.
            if (ConsentAgreed == ConsentAgreed.NA)
            {
                _appState.ConsentAgreed = ConsentAgreed.True;

                if (response.EmailOn)
                {
                    _appState.ConsentEmail = true;
                    _appState.Email = Email;
                }

                if (response.MobileOn)
                {
                    _appState.ConsentSMS = true;
                }

                return true;
            }

            if (response.EmailOn)
            {
                _appState.ConsentEmail = true;
                _appState.Email = Email;
            }

            if (response.MobileOn)
            {
                _appState.ConsentSMS = true;
            }

            if (response.EmailOff)
            {
                _appState.ConsentEmail = false;
                _appState.Email = null;
            }

            if (response.MobileOff)
            {
                _appState.ConsentSMS = false;
            }

            // Consent is derived from the merged flags, so turning off the last channel sets it to
            // False.
            if (!_appState.ConsentSMS && !_appState.ConsentEmail)
            {
                _appState.ConsentAgreed = ConsentAgreed.False;
            }
            else
            {
                _appState.ConsentAgreed = ConsentAgreed.True;
            }

            return true;
        }

        private async Task<bool> RegisterEmailSMSAsync()
        {
            // Starts as an unregister call whenever any channel is already stored. Newly enabling
            // a channel turns it into a register call. Example: stored SMS and email, user clears
            // email only, so delete stays true and the unregister call gets (null, email).
            var delete = _appState.ConsentEmail || _appState.ConsentSMS;
            var phone = _appState.Phone;
            var email = Email;

            if (!_appState.ConsentSMS && ConsentSMS)
            {
                delete = false;
            }

            if (!_appState.ConsentEmail && ConsentEmail)
            {
                delete = false;
            }
            
            // In the unregister call a channel the user keeps is passed as null, so only the
            // cleared channels are sent.
            var apiResponse = await (delete
                ? _apiService.UnregisterEmailSMSAsync(ConsentSMS ? null : phone, ConsentEmail ? null : email)
                : _apiService.RegisterEmailSMSAsync(phone, email)).ConfigureAwait(false);

            return UpdateAppState(apiResponse);
        }

        private IObservable<bool> CreateCanExecuteRegister()
        {
            return this.WhenAnyValue(vm => vm.ConsentAgreed, vm => vm.ConsentSMS, vm => vm.ConsentEmail, vm => vm.Email,
                (consentAgreed, consentSMS, consentEmail, email) =>
                {
                    // An empty email is normalised to null so it matches a snapshot holding null;
                    // the record compares by value.
                    var current = new CurrentState(consentSMS, consentEmail, string.IsNullOrEmpty(email) ? null : email);

                    if (_currentState == current)
                    {
                        return false;
                    }

                    if (!consentEmail)
                    {
                        return _currentState != current;
                    }

                    return !string.IsNullOrEmpty(email) &&
                           Regex.IsMatch(email, "^\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$");
                });
        }

        private void LoadState()
        {
            ConsentAgreed = _appState.ConsentAgreed;

            // SMS starts checked when consent has never been answered (NA), even if
            // AppState.ConsentSMS is false.
            ConsentSMS = ConsentAgreed == ConsentAgreed.NA ||
                         _appState.ConsentSMS;

            Email = _appState.Email;

            ConsentEmail = _appState.ConsentEmail;
        }

        /// <summary>
        /// Value-equality record that lets CreateCanExecuteRegister compare the edited state with
        /// the snapshot using ==.
        /// </summary>
        private record CurrentState(bool ConsentSMS, bool ConsentEmail, string? Email);
    }
}
