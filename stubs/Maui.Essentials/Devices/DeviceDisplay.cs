// Stand-in for MAUI Essentials DeviceDisplay and DisplayInfo (Android build): the main display
// comes from Microsoft.Maui.Essentials.PhoneState.Display.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Devices;

public static class DeviceDisplay
{
    public static DisplayInfo MainDisplayInfo => PhoneState.Display;
}

/// <summary>Size in pixels and density (pixels per density-independent pixel).</summary>
public readonly struct DisplayInfo
{
    public DisplayInfo(double width, double height, double density)
    {
        Width = width;
        Height = height;
        Density = density;
    }

    public double Width { get; }
    public double Height { get; }
    public double Density { get; }
}
