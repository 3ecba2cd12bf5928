using Priralin.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Priralin.Core.Migrations;

/// <summary>
/// Tries the newest older store first (app v4), then v3.5; the first one found is migrated and its
/// keys removed.
/// </summary>
public class AppStateMigrationManager : IAppStateMigrationManager
{
    private readonly IAppStateMigration[] _migrations;
    private readonly ILogger<AppStateMigrationManager> _logger;

    public AppStateMigrationManager(IPreferences preferences, IDeviceInfo deviceInfo, ILogger<AppStateMigrationManager> logger)
    {
        _logger = logger;
        _migrations = new IAppStateMigration[]
        {
            new AppStateMigration4(preferences),
            new AppStateMigration35(preferences, deviceInfo),
        };
    }

    public AppState? Migrate(Version currentVersion)
    {
        foreach (var migration in _migrations)
        {
            if (!migration.CanMigrate())
            {
                continue;
            }

            _logger.LogInformation("Migrating state with {Migration} to version {Version}", migration.GetType().Name, currentVersion);
            var state = migration.Migrate();
            // Cleared only after a successful read, so a failed migration can be tried again.
            migration.ClearPreference();
            return state;
        }

        return null;
    }
}
