using System.Reactive.Disposables;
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
    public int Created, Resumed, Subscribed, Unsubscribed, Destroyed;

    protected override void OnCreate() => Created++;
    protected override void OnResume() => Resumed++;
    protected override void OnDestroy() => Destroyed++;

    protected override void SetupReactiveSubscriptions(CompositeDisposable disposable)
    {
        Subscribed++;
        disposable.Add(Disposable.Create(() => Unsubscribed++));
    }
}

public class TestActivity : BaseActivity<TestViewModel>
{
    static TestActivity() => Startup.Init(new TestApplication());

    private class TestApplication : IApplication
    {
        public string ApplicationName => "Priralin.Droid.Tests";
        public string ContentRoot => AppContext.BaseDirectory;
        public void InitializeFirstChance() { }
        public void ConfigureServices(HostBuilderContext context, IServiceCollection services) { }
        public void RegisterViewModels(HostBuilderContext context, IServiceCollection services) => services.AddTransient<TestViewModel>();
        public void ConfigureLogging(HostBuilderContext context, IServiceCollection services, ILoggingBuilder builder) { }
        public void InitializeLastChance() { }
        public void DidEnterBackground() { }
        public void WillEnterForeground() { }
    }
}
