/*
 * Picks a settings reader for the older app layout once, when the object is built, and forwards
 * every IAppStateMigration call to it. CanMigrate reports whether old data exists, Migrate builds
 * an AppState from the old keys with fallbacks, and ClearPreference deletes those keys. Migrate
 * and ClearPreference do not check CanMigrate themselves, so the caller has to gate them. Clearing
 * before migrating would leave only the fallback values to migrate.
 */
using Priralin.Core.Common.Constants;
using Priralin.Core.Models;
using Priralin.Core.Services;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Priralin.Core.Migrations;

public class AppStateMigration35 : IAppStateMigration
{
    private readonly IAppStateMigration _migration;

    public AppStateMigration35(IPreferences preferences, IDeviceInfo deviceInfo)
    {
        // Only Android gets the Droid reader; every other platform, not just iOS, falls through to
        // the iOS reader.
        _migration = deviceInfo.Platform == DevicePlatform.Android
            ? new AppStateMigrationDroid(preferences)
            : new AppStateMigrationIOS(preferences);
    }

    public bool CanMigrate() => _migration.CanMigrate();

    public AppState Migrate() => _migration.Migrate();

    public void ClearPreference() => _migration.ClearPreference();

    private class AppStateMigrationDroid : IAppStateMigration
    {
        private const string PrefNrdbNumber = MigrationConstants.Phone.Droid;
        private const string PrefCustomNumberHealth = MigrationConstants.EmergencyNumbers.Droid.Health;
        private const string PrefCustomNumberFire = MigrationConstants.EmergencyNumbers.Droid.Fire;
        private const string PrefCustomNumberPolice = MigrationConstants.EmergencyNumbers.Droid.Police;
        private const string PrefSpamAccept = MigrationConstants.Consent.Droid.ConsentSMS;
        private const string PrefNrdbValidated = MigrationConstants.Consent.Droid.NrdbValidated;

        private readonly IPreferences _preferences;

        public AppStateMigrationDroid(IPreferences preferences)
        {
            _preferences = preferences;
        }

        /// <summary>
        /// The Android gate is the validated flag, not the number: a stored number without the flag
        /// set to true is not migrated.
        /// </summary>
        public bool CanMigrate() => _preferences.Get(PrefNrdbValidated, false);

        public AppState Migrate()
        {
            // Phone falls back to null when absent. CoordinateFormat is always DDM because this
            // reader has no format key.
            var appState = new AppState
            {
                Phone = _preferences.Get<string>(PrefNrdbNumber, null),
                EmergencyNumbers = GetEmergencyNumbers(),
                CoordinateFormat = CoordinateFormat.DDM,
            };

            // Only a stored true sets SMS consent and ConsentAgreed.True. An absent or false value
            // gives NotSet, and ConsentSMS keeps the AppState default.
            if (_preferences.Get(PrefSpamAccept, false))
            {
                appState.ConsentSMS = true;
                appState.ConsentAgreed = ConsentAgreed.True;
            }
            else
            {
                appState.ConsentAgreed = ConsentAgreed.NotSet;
            }

            return appState;
        }

        /// <summary>
        /// Removing the validated flag makes CanMigrate return false afterwards, so the migration
        /// does not run again.
        /// </summary>
        public void ClearPreference()
        {
            _preferences.Remove(PrefNrdbNumber);
            _preferences.Remove(PrefCustomNumberHealth);
            _preferences.Remove(PrefCustomNumberFire);
            _preferences.Remove(PrefCustomNumberPolice);
            _preferences.Remove(PrefSpamAccept);
            _preferences.Remove(PrefNrdbValidated);
        }

        private EmergencyNumbers GetEmergencyNumbers()
        {
            // Each number falls back to the Norway default when its key is absent.
            var fire = _preferences.Get(PrefCustomNumberFire, EmergencyNumbers.Norway.FireNumber);
            var health = _preferences.Get(PrefCustomNumberHealth, EmergencyNumbers.Norway.HealthNumber);
            var police = _preferences.Get(PrefCustomNumberPolice, EmergencyNumbers.Norway.PoliceNumber);
            return new EmergencyNumbers(fire, health, police);
        }
    }

    private class AppStateMigrationIOS : IAppStateMigration
    {
        private const string PrefNrdbNumber = MigrationConstants.Phone.IOS;
        private const string PrefCustomNumberHealth = MigrationConstants.EmergencyNumbers.IOS.Health;
        private const string PrefCustomNumberFire = MigrationConstants.EmergencyNumbers.IOS.Fire;
        private const string PrefSpamAccept = MigrationConstants.Consent.IOS.ConsentSMS;
        private const string PrefFormat = MigrationConstants.Format.IOS;

        private readonly IPreferences _preferences;

        public AppStateMigrationIOS(IPreferences preferences)
        {
            _preferences = preferences;
        }

        /// <summary>
        /// The iOS gate is a non-empty stored phone number; an empty string counts the same as no
        /// data.
        /// </summary>
        public bool CanMigrate() =>
            !string.IsNullOrEmpty(_preferences.Get(PrefNrdbNumber, string.Empty));

        public AppState Migrate()
        {
            // Unlike the Android reader, Phone falls back to an empty string rather than null.
            var appState = new AppState
            {
                Phone = _preferences.Get(PrefNrdbNumber, string.Empty),
                EmergencyNumbers = GetEmergencyNumbers(),
                CoordinateFormat = GetCoordinateFormat(),
            };

            if (_preferences.Get(PrefSpamAccept, false))
            {
                appState.ConsentSMS = true;
                appState.ConsentAgreed = ConsentAgreed.True;
            }
            else
            {
                appState.ConsentAgreed = ConsentAgreed.NotSet;
            }

            return appState;
        }

        public void ClearPreference()
        {
            _preferences.Remove(PrefNrdbNumber);
            _preferences.Remove(PrefCustomNumberHealth);
            _preferences.Remove(PrefCustomNumberFire);
            // Removing the phone key is what makes CanMigrate return false afterwards.
            _preferences.Remove(PrefSpamAccept);
            _preferences.Remove(PrefFormat);
        }

        private CoordinateFormat GetCoordinateFormat()
        {
            // Only stored values 1 to 4 are cast to CoordinateFormat. For example, 3 becomes
            // (CoordinateFormat)3, while 0, a negative value or 7 all give DDM.
            var value = _preferences.Get(PrefFormat, (int)CoordinateFormat.DDM);

            if (value <= 0 || value > 4)
            {
                return CoordinateFormat.DDM;
            }

            return (CoordinateFormat)value;
        }

        private EmergencyNumbers GetEmergencyNumbers()
        {
            var fire = _preferences.Get(PrefCustomNumberFire, EmergencyNumbers.Norway.FireNumber);
            var health = _preferences.Get(PrefCustomNumberHealth, EmergencyNumbers.Norway.HealthNumber);
            var police = EmergencyNumbers.Norway.PoliceNumber;
            return new EmergencyNumbers(fire, health, police);
        }
    }
}
