/*
 * Declares an application's startup and lifecycle callbacks; the two strings feed the host that
 * Startup.Init builds.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Tormelia.Core.Extended;

/// <summary>
/// The hooks an application hands to <see cref="Startup.Init"/>.
/// </summary>
public interface IApplication
{
    /// <summary>
    /// Startup.Init sets this as the hosting environment's ApplicationName before ConfigureServices
    /// runs.
    /// </summary>
    string ApplicationName { get; }
    string ContentRoot { get; }

    void InitializeFirstChance();
    void ConfigureServices(HostBuilderContext context, IServiceCollection services);
    void RegisterViewModels(HostBuilderContext context, IServiceCollection services);
    void ConfigureLogging(HostBuilderContext context, IServiceCollection services, ILoggingBuilder builder);
    void InitializeLastChance();
    /// <summary>
    /// Startup.Init calls neither of these two.
    /// </summary>
    void DidEnterBackground();
    void WillEnterForeground();
}
