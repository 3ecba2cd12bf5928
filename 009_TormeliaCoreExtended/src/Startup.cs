using Microsoft.Extensions.Hosting;

namespace Tormelia.Core.Extended;

public static class Startup
{
    /// <summary>
    /// Builds the host from the application's hooks, in the order first chance, services, view
    /// models, logging, and publishes its provider in <see cref="App.IoCProvider"/> before the last
    /// chance runs.
    /// </summary>
    public static void Init(IApplication application)
    {
        application.InitializeFirstChance();

        var host = new HostBuilder()
            .UseContentRoot(application.ContentRoot)
            .ConfigureServices((context, services) =>
            {
                context.HostingEnvironment.ApplicationName = application.ApplicationName;
                application.ConfigureServices(context, services);
                application.RegisterViewModels(context, services);
            })
            .ConfigureLogging((context, builder) => application.ConfigureLogging(context, builder.Services, builder))
            .Build();

        App.IoCProvider = host.Services;
        application.InitializeLastChance();
    }
}
