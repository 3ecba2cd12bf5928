/*
 * Holds the single live AppState for the app and persists it as JSON in preferences under one key.
 * The constructor first loads the state: the stored JSON if present, otherwise a state migrated
 * from an older version, otherwise a fresh empty state. It then repairs invalid emergency numbers,
 * snapshots a clone, and subscribes to PropertyChanged so that every property change calls Save.
 * Save writes only when the state differs from the last snapshot, and it refreshes the snapshot
 * after each write.
 */
using Priralin.Core.Extensions;
using Priralin.Core.Migrations;
using Priralin.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Priralin.Core;

public class AppStateManager
{
    private const string AppStateKey = "app_state";
    private readonly IPreferences _preferences;
    private readonly IAppStateMigrationManager _appStateMigrationManager;
    private readonly IAppInfo _appInfo;
    private readonly ILogger<AppStateManager> _logger;
    private readonly AppStateEqualityComparer _equalityComparer = AppStateEqualityComparer.Instance;

    /// <summary>
    /// Clone of the last state known to match preferences; Save compares against it to skip
    /// redundant writes.
    /// </summary>
    private AppState? _savedState;

    public AppStateManager(IPreferences preferences, IAppStateMigrationManager appStateMigrationManager, IAppInfo appInfo,
        ILogger<AppStateManager> logger)
    {
        _preferences = preferences;
        _appStateMigrationManager = appStateMigrationManager;
        _appInfo = appInfo;
        _logger = logger;

        State = Load();
        if (!State.EmergencyNumbers.AreNumberValid())
        {
            _logger.LogWarning("Emergency numbers are not valid.Restoring to defaults.\n{State}", State.EmergencyNumbers);
            State.EmergencyNumbers = State.EmergencyNumbers.FixEmergencyNumbers();
        }

        // The snapshot must be a clone because State itself keeps being mutated; sharing the
        // instance would make every comparison in Save report equal.
        _savedState = State.Clone();

        // Attached only after the repair and snapshot, so changes made during construction don't
        // go through Save.
        State.PropertyChanged += (sender, args) => Save(State, args.PropertyName ?? "State changed");
    }

    public AppState State { get; }

    private AppState Load()
    {
        try
        {
            if (_preferences.ContainsKey(AppStateKey))
            {
                return LoadJsonState();
            }

            _logger.LogInformation("Checking if older state exists");
            var migratedState = _appStateMigrationManager.Migrate(_appInfo.Version);
            if (migratedState == null)
            {
                _logger.LogInformation("No AppState found in preference. Create Empty State");
                return new AppState();
            }

            _logger.LogInformation("Migrated successfully older state");
            Save(migratedState, "Migration from older version");
            return migratedState;
        }
        catch (Exception e)
        {
            // Any failure here, including malformed stored JSON or a failing migration, yields an
            // empty state instead of stopping construction.
            _logger.LogError(e, "Failed to load state.Returning default state");
            return new AppState();
        }
    }

    private void Save(AppState state, string reason)
    {
        if (_equalityComparer.Equals(state, _savedState))
        {
            _logger.LogDebug("Skipping updating state to preference. Because state didn't change");
            return;
        }

        _logger.LogDebug("Saving AppState to preference with key {AppStateKey} because {Reason} changed", AppStateKey, reason);
        var stateAsString = JsonConvert.SerializeObject(state);
        _preferences.Set(AppStateKey, stateAsString);

        _savedState = state.Clone();
    }

    private AppState LoadJsonState()
    {
        var stateAsString = _preferences.Get(AppStateKey, "");
        if (string.IsNullOrEmpty(stateAsString))
        {
            _logger.LogDebug("No AppState found in preference. Create Empty State");
            return new AppState();
        }

        _logger.LogDebug("AppState found in preference");
        return JsonConvert.DeserializeObject<AppState>(stateAsString)!;
    }
}
