/*
 * Builds the core's service container for tests by running Startup with a BaseApplication whose
 * platform hooks do nothing. Start resets the phone state, gives it a new temporary folder, sets
 * the server URL variable and returns the container that Startup built. ConfigureServices lets the
 * base registrations run, then adds NSubstitute substitutes for the interfaces that reach the
 * platform or the user.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Essentials;
using NSubstitute;
using Priralin.Core;
using Priralin.Core.Localization;
using Priralin.Core.Navigation;
using Priralin.Core.Services;
using Priralin.Gps;
using Serilog;
using Tormelia.Core.Extended;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Priralin.Tests;

/// <summary>
/// The core as the app joins it, with the platform's services as substitutes; the phone is a fresh
/// Essentials stand-in in its own folder.
/// </summary>
public class TestApplication : BaseApplication
{
    private TestApplication()
    {
    }

    public static IServiceProvider Start(string? serverUrl = null)
    {
        PhoneState.Reset();
        PhoneState.DataDirectory = Directory.CreateTempSubdirectory("priralin").FullName;
        // A null URL removes the variable, so a test without a server does not inherit the URL of
        // an earlier test.
        Environment.SetEnvironmentVariable("PRIRALIN_SERVER_URL", serverUrl);
        Startup.Init(new TestApplication());
        return App.IoCProvider;
    }

    /// <summary>
    /// Points the content root at the per-test folder, so files from one test are not seen by the
    /// next.
    /// </summary>
    public override string ContentRoot => PhoneState.DataDirectory;
    protected override string AppCenterSecretKey => "";

    protected override void StartAppCenter()
    {
    }

    protected override void RegisterViews()
    {
    }

    protected override void ConfigureLogging(LoggerConfiguration loggerConfiguration)
    {
    }

    public override void ConfigureServices(HostBuilderContext context, IServiceCollection services)
    {
        services.AddSingleton<IDeviceInfoExtended, TestDeviceInfo>();
        base.ConfigureServices(context, services);
        services.AddSingleton(PhoneDialer.Default);
        foreach (var type in new[] { typeof(IGpsManager), typeof(IRegistrationPermissions), typeof(ISmsVerificationCodeService),
                     typeof(ICoordinateServiceLocalization), typeof(IApplicationLocalization), typeof(IResourcesLocalization),
                     typeof(INavigationService), typeof(IToastService), typeof(IDialogService) })
        {
            // Each substitute is a singleton, so a test that resolves one and sets Returns
            // programs the same object the view models get. They are added after the base
            // registrations, so a single-service resolve returns these rather than any earlier
            // registration of the same type.
            services.AddSingleton(type, Substitute.For([type], []));
        }
    }

    private class TestDeviceInfo : DeviceInfoExtendedBase
    {
        /// <summary>
        /// The device id comes from GetDeviceIdPreference in the base class.
        /// </summary>
        public override string DeviceId => GetDeviceIdPreference();
    }
}
