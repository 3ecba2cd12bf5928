/*
 * Holds the preference key names that the migration classes read and then remove, grouped by the
 * setting they hold. Within each group, IOS and Droid keys serve the platform readers in
 * AppStateMigration35. Default keys serve AppStateMigration4, which reads them from the named
 * store given by Phone.File.
 */
namespace Priralin.Core.Common.Constants;

public static class MigrationConstants
{
    public static class Phone
    {
        public const string IOS = "mobilnr";
        public const string Droid = "pref_key_nrdb_number";
        /// <summary>
        /// Not a key: this is the sharedName that AppStateMigration4 passes with every Default key,
        /// so all those reads and removals hit that separate store.
        /// </summary>
        public const string File = "credentials";
        public const string Default = "phone_number";
    }

    public static class EmergencyNumbers
    {
        public static class Default
        {
            public const string Health = "custom_number";
            public const string Fire = "custom_number_fire";
            public const string Police = "custom_number_police";
        }

        /// <summary>
        /// There is no police key here, so the iOS reader always uses the built-in Norway police
        /// number.
        /// </summary>
        public static class IOS
        {
            public const string Health = "settings_user_defined_emergency_number_ambulance";
            public const string Fire = "settings_user_defined_emergency_number_fire";
        }

        public static class Droid
        {
            public const string Health = "pref_key_custom_number";
            public const string Fire = "pref_key_custom_number_fire";
            public const string Police = "pref_key_custom_number_police";
        }
    }

    public static class Consent
    {
        public static class IOS
        {
            public const string ConsentSMS = "membershipDecidedGDPR";
        }

        public static class Droid
        {
            public const string ConsentSMS = "pref_key_spam_accept";
            /// <summary>
            /// A gate flag rather than a consent value: the Android reader migrates only when it is
            /// true.
            /// </summary>
            public const string NrdbValidated = "pref_key_nrdb_validated";
        }

        public static class Default
        {
            public const string ConsentEmailAddress = "consent_email_address";
            public const string ConsentEmail = "consent_email";
            public const string ConsentSMS = "consent_sms";
            public const string ConsentAgreed = "consent_agreed";
        }
    }

    public static class Format
    {
        public const string IOS = "settings_user_defined_coordinate_format";
        public const string Default = "format";
    }

    /// <summary>
    /// AppStateMigration4 only removes this key and never reads it into the AppState.
    /// </summary>
    public static class OnboardingCompleted
    {
        public const string Default = "onboarding_completed";
    }

    public static class IsInfoClosed
    {
        public const string Default = "is_info_closed";
    }

    public static class IsSatelliteMapType
    {
        public const string Default = "is_satellite_map_type";
    }
}
