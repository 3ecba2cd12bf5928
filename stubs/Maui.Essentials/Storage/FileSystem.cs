// Stand-in for MAUI Essentials FileSystem and IFileSystem (Android build): the app's "files" and
// "cache" folders live under Microsoft.Maui.Essentials.PhoneState.DataDirectory and exist once asked for.

using Microsoft.Maui.Essentials;

namespace Microsoft.Maui.Storage;

public interface IFileSystem
{
    string CacheDirectory { get; }
    string AppDataDirectory { get; }
}

public static class FileSystem
{
    public static IFileSystem Current { get; } = new FileSystemImplementation();
}

internal sealed class FileSystemImplementation : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(PhoneState.DataDirectory, "cache")).FullName;

    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(PhoneState.DataDirectory, "files")).FullName;
}
