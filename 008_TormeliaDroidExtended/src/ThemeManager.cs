/*
 * Saves the user's theme choice in private shared preferences and applies it as AppCompat's
 * default night mode. Init loads a saved choice once per process. Setting CurrentTheme saves and
 * applies a new choice, so Init must run first.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using AndroidX.AppCompat.App;
using Build = Android.OS.Build;

namespace Tormelia.Droid.Extended
{
    public static class ThemeManager
    {
        private const string SharePrefName = "theme_manager_share_pref";

        private const string ThemeStyleKey = "theme_style_key";

        private static ISharedPreferences? _sharedPreferences;

        /// <summary>
        /// Held in memory. It stays SystemTheme until Init finds a saved value or CurrentTheme is
        /// set.
        /// </summary>
        private static ThemeType _currentTheme = ThemeType.SystemTheme;

        public static void Init(Context context)
        {
            // Later calls do nothing, so only the first context counts.
            if (_sharedPreferences != null)
            {
                return;
            }

            _sharedPreferences = context.ApplicationContext?.GetSharedPreferences(SharePrefName, FileCreationMode.Private);

            // With nothing saved, the app follows the system. A saved theme is applied even when the
            // system shows it now, so it stays when the system changes.
            if (!_sharedPreferences!.Contains(ThemeStyleKey))
            {
                return;
            }

            var theme = (ThemeType) _sharedPreferences.GetInt(ThemeStyleKey, (int) ThemeType.SystemTheme);

            SetTheme(theme);
        }

        public static ThemeType GetCurrentThemeWithSystem(Context context)
        {
            return CurrentTheme != ThemeType.SystemTheme
                ? CurrentTheme
                : GetCurrentSystemTheme(context);
        }

        public static ThemeType CurrentTheme
        {
            get
            {
                return _currentTheme;
            }

            set
            {
                // Setting the value it already has neither writes the preference nor changes the
                // night mode.
                if (_currentTheme == value)
                {
                    return;
                }

                SetTheme(value);
            }
        }

        private static void SetTheme(ThemeType themeType)
        {
            // Commit writes synchronously, so the value is saved before the mode is applied.
            _sharedPreferences!.Edit()!.PutInt(ThemeStyleKey, (int) themeType).Commit();

            _currentTheme = themeType;

            // Any other value, SystemTheme included, follows the system on Android 10 (Q) and
            // later and uses the battery-based mode on earlier versions.
            AppCompatDelegate.DefaultNightMode = themeType switch
            {
                ThemeType.DarkTheme => AppCompatDelegate.ModeNightYes,
                ThemeType.LightTheme => AppCompatDelegate.ModeNightNo,
                _ => IsQOrAbove() ? AppCompatDelegate.ModeNightFollowSystem : AppCompatDelegate.ModeNightAutoBattery
            };
        }

        private static bool IsQOrAbove()
        {
            return Build.VERSION.SdkInt >= BuildVersionCodes.Q;
        }

        private static ThemeType GetCurrentSystemTheme(Context context)
        {
            // The night bits of the UI mode choose the theme: a mode of 0x21 masks to 0x20, night
            // yes, which gives DarkTheme. A missing configuration yields null, which gives
            // SystemTheme.
            var nightMode = context.Resources?.Configuration?.UiMode & UiMode.NightMask;

            return nightMode switch
            {
                UiMode.NightNo => ThemeType.LightTheme,
                UiMode.NightYes => ThemeType.DarkTheme,
                _ => ThemeType.SystemTheme
            };
        }
    }
}
