// Stand-in for the Microsoft.AppCenter packages (analytics and crash reporting service): the
// service is not rebuilt; starting it and tracking events do nothing.
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}

namespace Microsoft.AppCenter.Crashes.Android
{
    public static class Crashes
    {
    }
}
