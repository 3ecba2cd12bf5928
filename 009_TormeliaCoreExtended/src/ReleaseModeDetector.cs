using System.Diagnostics;
using System.Reflection;

namespace Tormelia.Core.Extended;

public static class ReleaseModeDetector
{
    /// <summary>
    /// Release when the app's entry assembly was built without JIT tracking (an optimized build).
    /// </summary>
    public static bool InReleaseMode()
    {
        var assembly = Assembly.GetEntryAssembly();
        var debuggable = assembly?.GetCustomAttribute<DebuggableAttribute>();
        return debuggable is null || !debuggable.IsJITTrackingEnabled;
    }
}
