/*
 * Why the camera moved; members are numbered from 0 by default.
 */
namespace MapsCompat.Model
{
    public enum CameraMoveReason
    {
        Gesture,
        ApiAnimation,
        DeveloperAnimation
    }
}
