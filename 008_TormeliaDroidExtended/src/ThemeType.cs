namespace Tormelia.Droid.Extended
{
    /// <summary>
    /// Light, dark or follow the system. The number is what ThemeManager saves, so values must not change.
    /// </summary>
    public enum ThemeType
    {
        SystemTheme = 0,
        LightTheme = 1,
        DarkTheme = 2,
    }
}
