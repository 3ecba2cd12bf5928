// Stand-in for Serilog.Sink.AppCenter: the AppCenter service is not rebuilt, so the sink drops
// every event.
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sink.AppCenter
{
    public enum AppCenterTarget
    {
        ExceptionsAsCrashes
    }

    public static class AppCenterSinkExtensions
    {
        public static LoggerConfiguration AppCenterSink(this LoggerSinkConfiguration sinkConfiguration,
            LoggingLevelSwitch levelSwitch, LogEventLevel restrictedToMinimumLevel, AppCenterTarget target, string appSecret)
        {
            return sinkConfiguration.Sink(new DroppingSink(), restrictedToMinimumLevel, levelSwitch);
        }

        private sealed class DroppingSink : ILogEventSink
        {
            /// <summary>
            /// Does nothing in this stub, so every event is dropped; the real AppCenter sink sends
            /// events to AppCenter.
            /// </summary>
            public void Emit(LogEvent logEvent)
            {
            }
        }
    }
}
