/*
 * Reads settings stored under the Default keys in the separate named store given by
 * MigrationConstants.Phone.File and maps them into an AppState. CanMigrate checks for a non-empty
 * phone number there. Migrate copies each value with its own fallback, and ClearPreference deletes
 * every key, including the onboarding flag that Migrate never reads. Every call passes
 * PreferenceFile, so keys with the same names in the default store are untouched.
 */
using Priralin.Core.Common.Constants;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Microsoft.Maui.Storage;

namespace Priralin.Core.Migrations;

public class AppStateMigration4 : IAppStateMigration
{
    private const string PreferenceFile = MigrationConstants.Phone.File;
    private const string PrefPhoneNumber = MigrationConstants.Phone.Default;
    private const string PrefCustomNumberHealth = MigrationConstants.EmergencyNumbers.Default.Health;
    private const string PrefCustomNumberFire = MigrationConstants.EmergencyNumbers.Default.Fire;
    private const string PrefCustomNumberPolice = MigrationConstants.EmergencyNumbers.Default.Police;
    private const string PrefConsentEmailAddress = MigrationConstants.Consent.Default.ConsentEmailAddress;
    private const string PrefConsentEmail = MigrationConstants.Consent.Default.ConsentEmail;
    private const string PrefConsentSMS = MigrationConstants.Consent.Default.ConsentSMS;
    private const string PrefConsentAgreed = MigrationConstants.Consent.Default.ConsentAgreed;
    private const string PrefFormat = MigrationConstants.Format.Default;
    private const string PrefOnboardingCompleted = MigrationConstants.OnboardingCompleted.Default;
    private const string PrefIsInfoClosed = MigrationConstants.IsInfoClosed.Default;
    private const string PrefIsSatelliteMapType = MigrationConstants.IsSatelliteMapType.Default;

    private readonly IPreferences _preferences;

    public AppStateMigration4(IPreferences preferences)
    {
        _preferences = preferences;
    }

    /// <summary>
    /// An absent key and an empty string both mean there is nothing to migrate.
    /// </summary>
    public bool CanMigrate() =>
        !string.IsNullOrEmpty(_preferences.Get(PrefPhoneNumber, string.Empty, PreferenceFile));

    public AppState Migrate()
    {
        // ConsentAgreed and CoordinateFormat are stored as ints and cast as they are, with no
        // range check. When ConsentAgreed is absent it falls back to False, whereas the 3.5
        // readers use NotSet. ShowInfo inverts the stored closed flag, so an absent flag shows the
        // info. A true satellite flag gives Satellite; an absent or false one gives Terrain.
        return new AppState
        {
            Phone = _preferences.Get<string>(PrefPhoneNumber, null, PreferenceFile),
            EmergencyNumbers = GetEmergencyNumbers(),
            Email = _preferences.Get<string>(PrefConsentEmailAddress, null, PreferenceFile),
            ConsentEmail = _preferences.Get(PrefConsentEmail, false, PreferenceFile),
            ConsentSMS = _preferences.Get(PrefConsentSMS, false, PreferenceFile),
            ConsentAgreed = (ConsentAgreed)_preferences.Get(PrefConsentAgreed, (int)ConsentAgreed.False, PreferenceFile),
            CoordinateFormat = (CoordinateFormat)_preferences.Get(PrefFormat, (int)CoordinateFormat.DDM, PreferenceFile),
            ShowInfo = !_preferences.Get(PrefIsInfoClosed, false, PreferenceFile),
            MapType = _preferences.Get(PrefIsSatelliteMapType, false, PreferenceFile) ? MapType.Satellite : MapType.Terrain,
        };
    }

    /// <summary>
    /// Removes all twelve keys. Once the phone key is gone, CanMigrate returns false.
    /// </summary>
    public void ClearPreference()
    {
        _preferences.Remove(PrefPhoneNumber, PreferenceFile);
        _preferences.Remove(PrefCustomNumberHealth, PreferenceFile);
        _preferences.Remove(PrefCustomNumberFire, PreferenceFile);
        _preferences.Remove(PrefCustomNumberPolice, PreferenceFile);
        _preferences.Remove(PrefConsentEmailAddress, PreferenceFile);
        _preferences.Remove(PrefConsentEmail, PreferenceFile);
        _preferences.Remove(PrefConsentSMS, PreferenceFile);
        _preferences.Remove(PrefConsentAgreed, PreferenceFile);
        _preferences.Remove(PrefFormat, PreferenceFile);
        _preferences.Remove(PrefOnboardingCompleted, PreferenceFile);
        _preferences.Remove(PrefIsInfoClosed, PreferenceFile);
        _preferences.Remove(PrefIsSatelliteMapType, PreferenceFile);
    }

    private EmergencyNumbers GetEmergencyNumbers()
    {
        // Each number falls back to the Norway default when it is absent from the named store.
        var fire = _preferences.Get(PrefCustomNumberFire, EmergencyNumbers.Norway.FireNumber, PreferenceFile);
        var health = _preferences.Get(PrefCustomNumberHealth, EmergencyNumbers.Norway.HealthNumber, PreferenceFile);
        var police = _preferences.Get(PrefCustomNumberPolice, EmergencyNumbers.Norway.PoliceNumber, PreferenceFile);
        return new EmergencyNumbers(fire, health, police);
    }
}
