using Priralin.Core.Models;

namespace Priralin.Core.Migrations;

public interface IAppStateMigrationManager
{
    /// <summary>
    /// The state of an older app version, or null when there is none to migrate.
    /// </summary>
    AppState? Migrate(Version currentVersion);
}
