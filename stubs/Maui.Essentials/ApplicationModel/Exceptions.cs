// Stand-in for MAUI Essentials FeatureNotSupportedException.

namespace Microsoft.Maui.ApplicationModel;

public class FeatureNotSupportedException : NotSupportedException
{
    public FeatureNotSupportedException() : base("This functionality is not supported on this device.")
    {
    }
}
