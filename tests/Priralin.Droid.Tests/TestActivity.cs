/*
 * Gives the Android lifecycle tests a view model, an activity and two fragments whose hooks only
 * count calls, so a test can read how often each lifecycle step and subscription ran. Each
 * subscription adds a disposable that undoes its count. Once the composite is disposed, the paired
 * counters show whether teardown matched setup. The activity's static constructor starts the app
 * with a minimal application, which registers only the test view model, as a transient service.
 */
using System.Reactive.Disposables;
using Android.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Tormelia.Core.Extended;
using Tormelia.Core.Extended.ViewModels;
using Tormelia.Droid.Extended;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Priralin.Droid.Tests;

public class TestViewModel : BaseViewModel
{
    /// <summary>
    /// Public fields so tests can read them directly. Subscribed and Unsubscribed are equal exactly
    /// when every subscription set has been disposed.
    /// </summary>
    public int Created, Resumed, Subscribed, Unsubscribed, Destroyed, Bound;

    protected override void OnCreate() => Created++;
    protected override void OnResume() => Resumed++;
    protected override void OnDestroy() => Destroyed++;

    protected override void SetupReactiveSubscriptions(CompositeDisposable disposable)
    {
        Subscribed++;
        // Disposable.Create runs its action only on the first Dispose, so each subscription set
        // adds at most one to Unsubscribed.
        disposable.Add(Disposable.Create(() => Unsubscribed++));
    }
}

public class TestActivity : BaseActivity<TestViewModel>
{
    /// <summary>
    /// Runs once per process, before any TestActivity exists, so Startup already has an application
    /// when the first instance is built.
    /// </summary>
    static TestActivity() => Startup.Init(new TestApplication());

    public int MenuSubscriptions;

    /// <summary>Counts the view's subscriptions on each view model, as a screen's bindings.</summary>
    public static void Bind(TestViewModel viewModel, CompositeDisposable disp)
    {
        viewModel.Bound++;
        // Bound goes up on bind and down on dispose, so it equals the number of live bindings; a
        // view model bound by two views at once reads 2.
        disp.Add(Disposable.Create(() => viewModel.Bound--));
    }

    /// <summary>
    /// Activity and fragment both go through Bind, so both count on the same Bound field.
    /// </summary>
    protected override void SetupReactiveSubscriptions(TestViewModel viewModel, CompositeDisposable disp) => Bind(viewModel, disp);

    /// <summary>
    /// Adds one item with group 0, id 1 and order 0; the result is true when Add returned an item.
    /// </summary>
    protected override bool SetupMenuInterface(IMenu menu) => menu.Add(0, 1, 0, "item") != null;

    protected override void SetupMenuReactiveSubscriptions(IMenu menu, CompositeDisposable disp)
    {
        MenuSubscriptions++;
        disp.Add(Disposable.Create(() => MenuSubscriptions--));
    }

    private class TestApplication : IApplication
    {
        public string ApplicationName => "Priralin.Droid.Tests";
        public string ContentRoot => AppContext.BaseDirectory;
        public void InitializeFirstChance() { }
        public void ConfigureServices(HostBuilderContext context, IServiceCollection services) { }
        /// <summary>
        /// The only registration; transient, so each resolve yields a new TestViewModel with every
        /// counter at zero.
        /// </summary>
        public void RegisterViewModels(HostBuilderContext context, IServiceCollection services) => services.AddTransient<TestViewModel>();
        public void ConfigureLogging(HostBuilderContext context, IServiceCollection services, ILoggingBuilder builder) { }
        public void InitializeLastChance() { }
        public void DidEnterBackground() { }
        public void WillEnterForeground() { }
    }
}

public class TestFragment : BaseFragment<TestViewModel>
{
    protected override void SetupReactiveSubscriptions(TestViewModel viewModel, CompositeDisposable disp) => TestActivity.Bind(viewModel, disp);
}

/// <summary>A page whose view model is optional, kept outside the lifecycle store, and not registered.</summary>
public class OptionalFragment : BaseFragment<OptionalFragment.Unregistered>
{
    protected override bool ShouldStoreViewModelWithLifecycle => false;
    protected override bool IsViewModelRegisterRequired => false;

    /// <summary>
    /// Has no members, and RegisterViewModels above adds only TestViewModel, so nothing registers
    /// this type.
    /// </summary>
    public class Unregistered;
}
