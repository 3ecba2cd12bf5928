namespace Tormelia.Droid.Extended.RxPlatformExtensions
{
    /// <summary>
    /// How VisibilityConverter hides a view for false: Gone frees its space, Invisible keeps it.
    /// </summary>
    public enum VisibilityHint
    {
        Gone,
        Invisible,
    }
}
