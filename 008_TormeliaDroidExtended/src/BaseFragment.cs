/*
 * Supplies fragment base classes that follow the activity pattern. The non-generic fragment builds
 * its user interface and reactive subscriptions once its view exists and disposes the
 * subscriptions with the view. It rebuilds its menu subscriptions on each menu preparation. The
 * generic fragment keeps its view model in the fragment's own view-model store by default and sets
 * it during OnCreate. Through WhenActivated it renews the per-view-model subscriptions whenever
 * ViewModel changes, and it passes setup exceptions to TrackEvent instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.AndroidX;
using Tormelia.Core.Extended;
using Tormelia.Core.Extended.ViewModels;
using Tormelia.Droid.Extended.Extensions;

namespace Tormelia.Droid.Extended
{
    public abstract class BaseFragment
        : ReactiveFragment,
            ICanActivate
    {
        /// <summary>
        /// Holds the subscriptions tied to the fragment's view. They are made in OnViewCreated and
        /// cleared in OnDestroyView.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        private readonly CompositeDisposable _menuDisposable = new CompositeDisposable();

        protected virtual bool ShouldManageReactiveSubscriptions { get; } = true;

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupUserInterface(view);

            // The after-setup hook runs on both paths, so a subclass gets it whether or not this
            // class makes the subscriptions.
            if (!ShouldManageReactiveSubscriptions)
            {
                AfterSetupReactiveSubscriptionsSetup();
                return;
            }

            // Clearing first drops any set left from an earlier view of the same fragment
            // instance.
            _compositeDisposable.Clear();
            SetupReactiveSubscriptions(_compositeDisposable);
            AfterSetupReactiveSubscriptionsSetup();
        }

        public override void OnDestroyView()
        {
            _compositeDisposable.Clear();
            base.OnDestroyView();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            SetupMenuInterface(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // Each preparation replaces the previous menu subscriptions instead of adding to them.
            _menuDisposable.Clear();
            SetupMenuReactiveSubscriptions(menu, _menuDisposable);
        }

        public override void OnPause()
        {
            base.OnPause();
            // Menu subscriptions stop on pause, while the view subscriptions last until the view
            // is destroyed.
            _menuDisposable.Clear();
        }

        protected virtual void SetupMenuInterface(IMenu menu, MenuInflater inflater)
        {
        }

        protected virtual void SetupMenuReactiveSubscriptions(IMenu menu, CompositeDisposable disp)
        {
        }

        protected virtual void SetupUserInterface(View view)
        {
        }

        protected virtual void SetupReactiveSubscriptions(CompositeDisposable disp)
        {
        }

        protected virtual void AfterSetupReactiveSubscriptionsSetup()
        {
        }
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment, IViewFor<TViewModel>
        where TViewModel : class
    {
        protected BaseFragment()
        {
            this.WhenActivated(SetupReactiveSubscriptions);
        }
        
        /// <summary>
        /// Turns off the OnViewCreated subscription path; the constructor's WhenActivated call
        /// makes the subscriptions instead.
        /// </summary>
        protected override bool ShouldManageReactiveSubscriptions => false;
        
        protected virtual bool ShouldStoreViewModelWithLifecycle => true;

        private ViewModelProviderImpl? _viewModelProvider;

        private TViewModel? _viewModel;

        /// <summary>
        /// The store the view-model is kept in; the fragment's own by default.
        /// </summary>
        protected virtual AndroidX.Lifecycle.IViewModelStoreOwner ViewModelStoreOwner => this;

        /// <summary>
        /// When false, a view model type missing from the container yields null instead of an
        /// exception.
        /// </summary>
        protected virtual bool IsViewModelRegisterRequired => true;

        #region implement IViewFor

        public TViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // As in the activity, a reference-equal assignment is ignored, and only clearing
                // to null runs the old view model's destroy hook.
                if (_viewModel == value)
                {
                    return;
                }

                if (value == null && _viewModel is ILifecycleView oldLifecycleView)
                {
                    oldLifecycleView.OnDestroySetup();
                }

                _viewModel = value;

                if (_viewModel is BaseViewModel viewModel)
                {
                    viewModel.UpdateViewModelLifecycle(Lifecycle.CurrentState);
                }

                this.RaisePropertyChanged(nameof(ViewModel));
            }
        }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel) value;
        }

        #endregion

        // ReSharper disable once MemberCanBePrivate.Global
        public override void OnCreate(Bundle? savedInstanceState)
        {
            // Unlike the activity, the base creation runs first, and the store and view model are
            // set up after it.
            base.OnCreate(savedInstanceState);

            if (ShouldStoreViewModelWithLifecycle)
            {
                _viewModelProvider = new ViewModelProviderImpl(ViewModelStoreOwner);

                // A view model assigned before OnCreate is stored, so CreateViewModel finds and
                // keeps it.
                if (_viewModel != null)
                {
                    _viewModelProvider.Put(GetViewModelKey(), _viewModel);
                }
            }

            if (ViewModel == null)
            {
                ViewModel = CreateViewModel();
            }

            if (ViewModel is ILifecycleView lifecycleView)
            {
                lifecycleView.OnCreateSetup();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // A stored view model is destroyed by its holder when the fragment's store is cleared.
            // Only a view model that was never stored is destroyed here.
            if (ShouldStoreViewModelWithLifecycle)
            {
                return;
            }

            if (ViewModel is ILifecycleView lifecycleView)
            {
                lifecycleView.OnDestroySetup();
            }
        }

        /// <summary>
        /// Looks first in the store under the type key, then in the container. A null from
        /// GetService, possible when registration is not required, is not stored and is returned as
        /// null, which leaves ViewModel unset.
        /// </summary>
        protected virtual TViewModel CreateViewModel()
        {
            if (_viewModelProvider == null)
            {
                return (IsViewModelRegisterRequired
                    ? App.IoCProvider.GetRequiredService<TViewModel>()
                    : App.IoCProvider.GetService<TViewModel>())!;
            }

            var existingVm = _viewModelProvider.Get<TViewModel>(GetViewModelKey());

            if (existingVm != null)
            {
                return existingVm;
            }

            var viewModel = IsViewModelRegisterRequired
                ? App.IoCProvider.GetRequiredService<TViewModel>()
                : App.IoCProvider.GetService<TViewModel>();

            if (viewModel != null)
            {
                _viewModelProvider.Put(GetViewModelKey(), viewModel);
            }

            return viewModel!;
        }

        protected override void SetupReactiveSubscriptions(CompositeDisposable disp)
        {
            base.SetupReactiveSubscriptions(disp);

            var viewModelDisp = new CompositeDisposable();

            // Skip(1) and StartWith swap WhenAnyValue's first value for the current one.
            // DistinctUntilChanged skips only a consecutive repeat.
            this.WhenAnyValue(vm => vm.ViewModel)
                .Skip(1)
                .StartWith(ViewModel)
                .DistinctUntilChanged()
                .Subscribe(vm =>
                {
                    viewModelDisp.Clear();

                    if (vm == null)
                    {
                        return;
                    }

                    // A subclass setup that throws does not end the subscription, so later view
                    // model changes are still set up. Anything it added before throwing stays in
                    // viewModelDisp until the next change.
                    try
                    {
                        SetupReactiveSubscriptions(vm, viewModelDisp);
                    }
                    catch (Exception e)
                    {
                        // The event name is the runtime type name followed by the method name, for
                        // example MainFragment.SetupReactiveSubscriptions for a MainFragment
                        // subclass.
                        TrackEvent($"{GetType().Name}.SetupReactiveSubscriptions", new Dictionary<string, string>
                        {
                            ["errorMessage"] = e.Message,
                            ["stackTrace"] = e.StackTrace!
                        });
                    }
                })
                .DisposeWith(disp);

            viewModelDisp.DisposeWith(disp);
        }

        protected virtual void SetupReactiveSubscriptions(TViewModel viewModel, CompositeDisposable disp)
        {
        }

        /// <summary>
        /// The default does nothing, so setup exceptions are dropped unless a subclass reports
        /// them.
        /// </summary>
        protected virtual void TrackEvent(string name, IDictionary<string, string> properties)
        {
        }

        /// <summary>
        /// The full type name serves as the key, so each store holds at most one view model for
        /// each TViewModel.
        /// </summary>
        private static string GetViewModelKey() => typeof(TViewModel).FullName!;
    }
}
