/*
 * Supplies Android activity base classes that connect the ReactiveUI lifecycle to overridable
 * hooks. The non-generic class installs the splash screen, sets the content view and builds the
 * user interface during creation. It rebuilds its reactive and menu subscriptions on every resume
 * and clears them on pause. The generic class adds a view model, taken from a lifecycle-scoped
 * store when one exists or resolved from App.IoCProvider. That view model is set before the base
 * creation runs and drives a second set of subscriptions, rebuilt whenever the ViewModel property
 * changes.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.AndroidX;
using Tormelia.Core.Extended;
using Tormelia.Core.Extended.ViewModels;
using Tormelia.Droid.Extended.Extensions;
#pragma warning disable 108,109

namespace Tormelia.Droid.Extended
{
    public abstract class BaseActivity
        : ReactiveAppCompatActivity,
            ICanActivate,
            IActivityStartForResult
#pragma warning restore 108,109
    {
        /// <summary>
        /// Holds the subscriptions from SetupReactiveSubscriptions for one resumed period. It is
        /// cleared on pause and before each rebuild in OnResume.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Holds the menu subscriptions made in OnPrepareOptionsMenu. It is cleared before each
        /// menu preparation and on pause.
        /// </summary>
        private readonly CompositeDisposable _menuDisposable = new CompositeDisposable();

        protected BaseActivity()
        {
        }

        protected BaseActivity(nint handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <summary>
        /// When false, OnResume no longer calls SetupReactiveSubscriptions. The generic subclass
        /// returns false and makes its subscriptions through WhenActivated instead.
        /// </summary>
        protected virtual bool ShouldManageReactiveSubscriptions => true;

        private Microsoft.Extensions.Logging.ILogger? _logger;

        /// <summary>
        /// The layout set as the content view during creation; 0 sets none.
        /// </summary>
        protected virtual int ContentViewId => 0;

        /// <summary>
        /// When true, the AndroidX splash screen is installed before the activity is created.
        /// </summary>
        protected virtual bool ShowSplashScreen => false;

        /// <summary>
        /// Built on first use and then cached. It comes from the ILoggerFactory in App.IoCProvider,
        /// named after the runtime type's full name, or is NullLogger when no provider or factory
        /// is there.
        /// </summary>
        protected Microsoft.Extensions.Logging.ILogger Logger => _logger ??=
            App.IoCProvider?.GetService<Microsoft.Extensions.Logging.ILoggerFactory>()?.CreateLogger(GetType().FullName!)
            ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

        /// <summary>
        /// Sets the content view and then builds the user interface, so a subclass of BaseActivity of TViewModel
        /// already has its view model there.
        /// </summary>
        protected override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
        {
            // The splash screen is installed before base.OnCreate, which AndroidX requires for it
            // to take over the starting window.
            if (ShowSplashScreen)
            {
                AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);
            }

            base.OnCreate(savedInstanceState);

            if (ContentViewId != 0)
            {
                SetContentView(ContentViewId);
            }

            SetupUserInterface(savedInstanceState);
        }

        protected virtual void SetupUserInterface(global::Android.OS.Bundle? savedInstanceState)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Makes OnPrepareOptionsMenu run again, which rebuilds the menu subscriptions that
            // OnPause cleared.
            InvalidateOptionsMenu();

            if (!ShouldManageReactiveSubscriptions)
            {
                return;
            }

            // Clearing first keeps a repeated resume from stacking a second set of subscriptions
            // on any still held.
            _compositeDisposable.Clear();
            SetupReactiveSubscriptions(_compositeDisposable);
        }

        Task<(Result resultCode, Intent data)> IActivityStartForResult.StartActivityForResultAsync(Intent intent, int requestCode)
            => base.StartActivityForResultAsync(intent, requestCode);

        public Task<(Result resultCode, Intent data)> StartIntentSenderForResultAsync(IntentSender intent, int requestCode, Intent fillInIntent,
            [GeneratedEnum] ActivityFlags flagsMask, [GeneratedEnum] ActivityFlags flagsValues, int extraFlags)
        {
            // ToTask subscribes to the result stream before the sender starts, so a result
            // delivered right away is not missed. Only the first result with a matching request
            // code completes the task; with code 42, a result tagged 7 is skipped.
            var task = ActivityResult
                .Where(x => x.Item1 == requestCode)
                .Select(x => (x.Item2, x.Item3))
                .FirstAsync()
                .ToTask();

            StartIntentSenderForResult(intent, requestCode, fillInIntent, flagsMask, flagsValues, extraFlags);

            return task;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // A non-null menu goes to SetupMenuInterface, whose default calls the base
            // implementation. A subclass can inflate items there and return whether the menu
            // shows.
            if (menu != null)
            {
                return SetupMenuInterface(menu);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var result = base.OnPrepareOptionsMenu(menu);

            // Nothing is subscribed when the base reports that the menu should not be shown.
            if (!result || menu == null)
            {
                return result;
            }

            // Runs on every menu preparation; the previous preparation's subscriptions are
            // cleared first, so repeated InvalidateOptionsMenu calls do not add up.
            _menuDisposable.Clear();
            SetupMenuReactiveSubscriptions(menu, _menuDisposable);

            return result;
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Subscriptions end on pause and are rebuilt in OnResume, so none of them run while
            // the activity is in the background.
            _compositeDisposable.Clear();
            _menuDisposable.Clear();
        }

        protected virtual bool SetupMenuInterface(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        protected virtual void SetupMenuReactiveSubscriptions(IMenu menu, CompositeDisposable disp)
        {
        }

        protected virtual void SetupReactiveSubscriptions(CompositeDisposable disp)
        {
        }
    }

    /// <summary>
    /// An activity bound to a view model of type TViewModel. It implements ReactiveUI's IViewFor so
    /// that bindings and WhenActivated can reach the view model.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : BaseActivity, IViewFor<TViewModel> where TViewModel : class
    {
        protected BaseActivity()
        {
            // The subscriptions are made on each ReactiveUI activation and disposed on
            // deactivation. This path replaces the OnResume path, which is turned off below.
            this.WhenActivated(SetupReactiveSubscriptions);
        }

        protected BaseActivity(nint handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override bool ShouldManageReactiveSubscriptions => false;

        protected virtual bool ShouldStoreViewModelWithLifecycle => true;

        protected IServiceProvider IoCProvider => App.IoCProvider;

        /// <summary>
        /// Defaults to the Application when it owns a view-model store, so the view model outlives
        /// this activity. Because the key is the type name, every activity using the same
        /// TViewModel then shares it; otherwise the activity's own store is used.
        /// </summary>
        protected virtual AndroidX.Lifecycle.IViewModelStoreOwner ViewModelStoreOwner =>
            Application is AndroidX.Lifecycle.IViewModelStoreOwner owner ? owner : this;

        private ViewModelProviderImpl? _viewModelProvider;

        private TViewModel? _viewModel;

        private readonly CompositeDisposable _createCompositeDisposable = new CompositeDisposable();

        #region implement IViewFor

        public TViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // This is a reference comparison, so assigning the current instance raises no
                // change notification.
                if (_viewModel == value)
                {
                    return;
                }

                // Only clearing to null runs the old view model's destroy hook; replacing it with
                // another instance does not.
                if (value == null && _viewModel is ILifecycleView oldLifecycleView)
                {
                    oldLifecycleView.OnDestroySetup();
                }

                _viewModel = value;

                // The new view model gets the activity's current lifecycle state at once, at
                // whatever point the assignment happens.
                if (_viewModel is BaseViewModel viewModel)
                {
                    viewModel.UpdateViewModelLifecycle(Lifecycle.CurrentState);
                }

                // This notification feeds the WhenAnyValue pipeline in SetupReactiveSubscriptions.
                this.RaisePropertyChanged(nameof(ViewModel));
            }
        }

        object? IViewFor.ViewModel
        {
            get => ViewModel;
            // A null object sets null; an object of any other type throws InvalidCastException.
            set => ViewModel = (TViewModel) value;
        }

        #endregion

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedParameter.Global
        protected override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
        {
            if (ShouldStoreViewModelWithLifecycle)
            {
                _viewModelProvider = new ViewModelProviderImpl(ViewModelStoreOwner);

                // A view model assigned before creation is stored under the type key, so
                // CreateViewModel finds it later.
                if (_viewModel != null)
                {
                    _viewModelProvider.Put(GetViewModelKey(), _viewModel);
                }
            }

            // The view model is set before base.OnCreate so that SetupUserInterface, which is
            // called from there, can already use it.
            if (ViewModel == null)
            {
                ViewModel = CreateViewModel(savedInstanceState);
            }

            base.OnCreate(savedInstanceState);

            if (ViewModel is ILifecycleView lifecycleView)
            {
                lifecycleView.OnCreateSetup();
            }

            // These subscriptions last from creation until OnDestroy.
            SetupCreateReactiveSubscription(_createCompositeDisposable);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _createCompositeDisposable.Clear();

            // A stored view model is destroyed through the holder's OnCleared when its store is
            // cleared. Only a view model that was never stored gets its destroy hook here.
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
        /// With no store, each call resolves from the container, giving a new or shared instance
        /// according to the registration. With a store, an instance kept from an earlier creation,
        /// such as before a rotation, is reused; only a missing one is resolved and stored.
        /// </summary>
        protected virtual TViewModel CreateViewModel(global::Android.OS.Bundle? savedInstanceState)
        {
            if (_viewModelProvider == null)
            {
                return IoCProvider.GetRequiredService<TViewModel>();
            }

            var existingVm = _viewModelProvider.Get<TViewModel>(GetViewModelKey());

            if (existingVm != null)
            {
                return existingVm;
            }

            var viewModel = IoCProvider.GetRequiredService<TViewModel>();

            _viewModelProvider.Put(GetViewModelKey(), viewModel);

            return viewModel;
        }

        protected virtual void SetupCreateReactiveSubscription(CompositeDisposable disp)
        {
        }

        protected override void SetupReactiveSubscriptions(CompositeDisposable disp)
        {
            base.SetupReactiveSubscriptions(disp);

            var viewModelDisp = new CompositeDisposable();

            // Skip(1) drops WhenAnyValue's initial value and StartWith puts back the current one.
            // DistinctUntilChanged drops only a repeat of the current instance, so switching back
            // to an earlier one sets its subscriptions up again.
            this.WhenAnyValue(vm => vm.ViewModel)
                .Skip(1)
                .StartWith(ViewModel)
                .DistinctUntilChanged()
                .Subscribe(vm =>
                {
                    // The previous view model's subscriptions are disposed before the new one's
                    // are made. A null view model leaves none.
                    viewModelDisp.Clear();

                    if (vm != null)
                    {
                        SetupReactiveSubscriptions(vm, viewModelDisp);
                    }
                })
                .DisposeWith(disp);

            // Disposing the outer set also disposes the per-view-model set, so deactivation ends
            // both.
            viewModelDisp.DisposeWith(disp);
        }

        protected virtual void SetupReactiveSubscriptions(TViewModel viewModel, CompositeDisposable disp)
        {
        }

        /// <summary>
        /// The key is the type's full name, so a store holds at most one view model for each
        /// TViewModel.
        /// </summary>
        private static string GetViewModelKey() => typeof(TViewModel).FullName!;
    }
}
