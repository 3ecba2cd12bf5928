using Priralin.Core.Models;

namespace Priralin.Core.Migrations;

/// <summary>
/// Reads the state an older app version left in preferences.
/// </summary>
public interface IAppStateMigration
{
    /// <summary>
    /// True when this older version's state is present.
    /// </summary>
    bool CanMigrate();

    AppState Migrate();

    /// <summary>
    /// Removes the older version's keys, so the state is migrated only once.
    /// </summary>
    void ClearPreference();
}
