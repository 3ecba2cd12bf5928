// Stand-in for Akavache's BlobCache start-up and shut-down (Akavache.Sqlite3.Registrations.Start and
// Akavache.BlobCache.Shutdown). No cache is opened here: the app keeps its data elsewhere, so start-up only
// records the application name and runs the SQLite initialiser it is given, and shut-down completes at once.
namespace Akavache
{
    public static class BlobCache
    {
        private static string? _applicationName;

        /// <summary>Must be set (Registrations.Start does it) before the caches are used.</summary>
        public static string ApplicationName
        {
            get => _applicationName ?? throw new InvalidOperationException("Make sure to set BlobCache.ApplicationName on startup");
            set => _applicationName = value;
        }

        public static bool IsShutdown { get; private set; }

        /// <summary>Flushes and closes the caches; the task completes when that is done.</summary>
        public static Task Shutdown()
        {
            IsShutdown = true;
            return Task.CompletedTask;
        }
    }
}

namespace Akavache.Sqlite3
{
    public static class Registrations
    {
        public static void Start(string applicationName, Action? initSql)
        {
            BlobCache.ApplicationName = applicationName;
            initSql?.Invoke();
        }
    }
}
