/*
 * Supplies the shared host setup for the app and leaves platform subclasses to provide view
 * registration, App Center start-up, extra logging sinks, the App Center key and the content root.
 * ConfigureServices registers configurations, the persisted AppState, repositories, MAUI
 * essentials defaults and the HTTP pipeline. Most of these registrations use TryAdd, so a service
 * registered earlier keeps its own implementation. AppState is exposed as a singleton taken from
 * AppStateManager, so anything injected with it works on the same instance whose changes are
 * saved. ConfigureLogging builds a Serilog logger whose level follows the static LevelSwitch.
 */
using Priralin.Core.Repositories;
using Priralin.Core.Services;
using Priralin.Core.ViewModels.Main;
using Priralin.Core.ViewModels.Resources;
using Priralin.Core.ViewModels.Settings;
using Priralin.Core.Api;
using Priralin.Core.Cache;
using Priralin.Core.Interceptors;
using Priralin.Core.Migrations;
using Priralin.Core.Models;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sink.AppCenter;
using Tormelia.Core.Extended;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Tormelia.Core.Extended.Cache;

namespace Priralin.Core;

public abstract class BaseApplication : IApplication
{
    protected const string DebugFormatLogger = "[{Level}] ({SourceContext:l}) {Message:l}{NewLine:l}{Exception:l}";
    /// <summary>
    /// Created once per application and shared by RegisterNetworkServices, which both registers
    /// this instance and reads its URLs to name the HTTP clients.
    /// </summary>
    private readonly IApiConfiguration _apiConfiguration = new ApiConfiguration();

    protected BaseApplication()
    {
    }

    /// <summary>
    /// Static so the level can be changed at run time from anywhere; Information is only the
    /// starting value until ConfigureLogging sets it.
    /// </summary>
    public static LoggingLevelSwitch LevelSwitch { get; } = new(LogEventLevel.Information);

    public static bool HaveAppGallery { get; set; }

    public string ApplicationName => "Priralin";
    public abstract string ContentRoot { get; }

    protected abstract string AppCenterSecretKey { get; }

    public virtual void InitializeFirstChance()
    {
        RegisterViews();
        StartAppCenter();
    }

    protected abstract void StartAppCenter();

    /// <summary>
    /// Configures all the service we need for the app.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="services"></param>
    public virtual void ConfigureServices(HostBuilderContext context, IServiceCollection services)
    {
        // Configurations
        services.AddTransient<MainConfiguration>();
        services.AddTransient<MapsConfiguration>();
        services.AddTransient<CopyShareConfiguration>();
        services.AddTransient<PhoneConfiguration>();

        // Normally registered from another module
        services.TryAddSingleton<IDeviceInfo>(service => service.GetService<IDeviceInfoExtended>());

        // Settings
        services.AddSingleton(CreateAppState);

        // Manager
        services.TryAddSingleton(typeof(AppStateManager));

        // State Migration
        services.TryAddSingleton(typeof(IAppStateMigrationManager), typeof(AppStateMigrationManager));

        // Json
        services.TryAddSingleton(typeof(IJsonContextProvider), typeof(JsonContextProvider));

        // Json file cache
        services.TryAddSingleton(typeof(ICache), typeof(FileCache));

        // map
        services.TryAddSingleton(typeof(IDefibrillatorRepository), typeof(DefibrillatorRepository));
        services.TryAddSingleton(typeof(IResourceRepository), typeof(ResourceRepository));

        // Coordinate
        services.TryAddSingleton(typeof(CoordinateService));

        // MAUI essentials
        services.TryAddSingleton(typeof(IPreferences), _ => Preferences.Default);
        // Each essentials interface maps to the MAUI default instance, resolved on first request;
        // a substitute registered earlier takes precedence because of TryAdd.
        services.TryAddSingleton(typeof(IMap), _ => Map.Default);
        services.TryAddSingleton(typeof(IShare), _ => Share.Default);
        services.TryAddSingleton(typeof(IClipboard), _ => Clipboard.Default);
        services.TryAddSingleton(typeof(IAppInfo), _ => AppInfo.Current);
        services.TryAddSingleton(typeof(IEmail), _ => Email.Default);
        services.TryAddSingleton(typeof(IBrowser), _ => Browser.Default);

        // resources/info channels
        services.TryAddSingleton(typeof(ResourceItemServices));

        // Network
        RegisterNetworkServices(services, _apiConfiguration);
    }

    /// <summary>
    /// Register all the views for the app.
    /// </summary>
    protected abstract void RegisterViews();

    /// <summary>
    /// Registers all the viewmodels for the app.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="services"></param>
    public virtual void RegisterViewModels(HostBuilderContext context, IServiceCollection services)
    {
        services.TryAddTransient<MainViewModel>();
        services.TryAddTransient<SettingsViewModel>();
        services.TryAddTransient<ConsentViewModel>();
        services.TryAddTransient<ResourcesViewModel>();
    }

    public void ConfigureLogging(HostBuilderContext context, IServiceCollection services, ILoggingBuilder builder)
    {
        var loggerConfiguration = new LoggerConfiguration()
            .MinimumLevel.ControlledBy(LevelSwitch)
            .Enrich.FromLogContext();

        ConfigureLogging(loggerConfiguration);

        // The logger reads this switch dynamically, so setting it after the sinks are configured
        // still applies. Release builds log only Fatal events and other builds log Debug and
        // above, which overrides any level the subclass set.
        LevelSwitch.MinimumLevel = ReleaseModeDetector.InReleaseMode() ? LogEventLevel.Fatal : LogEventLevel.Debug;

        if (!string.IsNullOrEmpty(AppCenterSecretKey))
        {
            loggerConfiguration.WriteTo.AppCenterSink(LevelSwitch, LogEventLevel.Verbose, AppCenterTarget.ExceptionsAsCrashes, AppCenterSecretKey);
        }

        // Assigning the global Serilog logger makes static Log calls use this configuration;
        // dispose: true lets the logging provider dispose it when the provider is disposed.
        Log.Logger = loggerConfiguration.CreateLogger();

        builder.AddSerilog(Log.Logger, dispose: true);
    }

    protected abstract void ConfigureLogging(LoggerConfiguration loggerConfiguration);

    public virtual void InitializeLastChance()
    {
    }

    /// <summary>
    /// Configure all the stuff for the http client.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="apiConfiguration"></param>
    protected virtual void RegisterNetworkServices(IServiceCollection services, IApiConfiguration apiConfiguration)
    {
        // AddHttpMessageHandler<T> resolves its handler from the container, so both interceptors
        // must be registered here. They are transient so that each handler pipeline gets its own
        // instance.
        services.AddTransient<VersionClientInterceptor>();
        services.AddTransient<ApiKeyInterceptor>();

        // register service request
        services.Add(ServiceDescriptor.Singleton(typeof(IApiConfiguration), apiConfiguration));
        services.TryAddSingleton(typeof(IRequestFactory), typeof(RequestFactory));
        services.TryAddSingleton(typeof(IApiService), typeof(ApiService));

        // Each HTTP client is named by its URL string, so callers get it from the client factory
        // using that same URL. If two configured URLs are equal, the same named client is
        // configured twice and its interceptors are appended twice.
        foreach (var apiProxyUrl in apiConfiguration.ProxyServers)
        {
            CreateHttpClient(services, apiProxyUrl);
        }

        CreateHttpClient(services, apiConfiguration.BaseUrl);
        CreateHttpClient(services, apiConfiguration.BaseUrlV3);
        // The defibrillator provider client gets neither interceptor, unlike the backend clients.
        CreateHttpClient(services, apiConfiguration.DefibrillatorProviderServerUrl, false, false);
    }

    private static AppState CreateAppState(IServiceProvider service)
    {
        // Resolving the manager constructs it on first use, which loads or migrates the stored
        // state. The returned instance is the one the manager saves on change.
        return service.GetRequiredService<AppStateManager>().State;
    }

    /// <summary>
    /// Default configuration for the http client.
    /// </summary>
    /// <param name="client">Client to be configured</param>
    /// <param name="baseUrl">Base url for the client</param>
    protected static void ConfigureHttpClient(HttpClient client, string baseUrl)
    {
        // new Uri throws UriFormatException if the URL is not a valid absolute URI; this runs when
        // the named client is created, not at registration.
        client.BaseAddress = new Uri(baseUrl);
    }

    /// <summary>
    /// Create the backend http client
    /// </summary>
    /// <param name="services"></param>
    /// <param name="baseUrl"></param>
    /// <param name="addVersionInterceptor">Interceptor adding version to the http request</param>
    /// <param name="addApiKeyInterceptor">Interceptor adding the api key to the http request</param>
    private static void CreateHttpClient(IServiceCollection services, string baseUrl, bool addVersionInterceptor = true, bool addApiKeyInterceptor = true)
    {
        var builder = services.AddHttpClient(baseUrl, client =>
        {
            ConfigureHttpClient(client, baseUrl);
        });

        // Handlers added earlier sit outside later ones, so the version interceptor sees an
        // outgoing request before the API key interceptor.
        if (addVersionInterceptor)
        {
            builder.AddHttpMessageHandler<VersionClientInterceptor>();
        }

        if (addApiKeyInterceptor)
        {
            builder.AddHttpMessageHandler<ApiKeyInterceptor>();
        }
    }

    public virtual void DidEnterBackground()
    {
    }

    public virtual void WillEnterForeground()
    {
    }
}
