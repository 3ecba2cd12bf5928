namespace Tormelia.Core.Extended;

/// <summary>
/// The application's container, published by <see cref="Startup.Init"/>.
/// </summary>
public static class App
{
    public static IServiceProvider IoCProvider { get; internal set; } = null!;
}
