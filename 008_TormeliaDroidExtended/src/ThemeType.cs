namespace Tormelia.Droid.Extended
{
    /// <summary>
    /// Light, dark or follow the system. The number is what ThemeManager saves, so values must not change.
    /// Dark is the name the app uses for DarkTheme.
    /// </summary>
    public enum ThemeType
    {
        SystemTheme = 0,
        LightTheme = 1,
        DarkTheme = 2,
        Dark = DarkTheme,
    }
}
