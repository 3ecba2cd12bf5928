// Stand-in for Serilog.Sinks.Xamarin's AndroidLog sink: each event is rendered with the output template and
// written to Android.Util.Log at the matching priority, tagged with the event's SourceContext when it has one.
using Android.Util;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class LoggerConfigurationXamarinExtensions
    {
        private const string DefaultAndroidLogOutputTemplate = "[{Level}] {Message:l}{NewLine:l}{Exception:l}";

        public static LoggerConfiguration AndroidLog(
            this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultAndroidLogOutputTemplate,
            IFormatProvider? formatProvider = null)
        {
            ArgumentNullException.ThrowIfNull(sinkConfiguration);
            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            return sinkConfiguration.Sink(new AndroidLogSink(formatter), restrictedToMinimumLevel);
        }
    }

    internal sealed class AndroidLogSink : ILogEventSink
    {
        private readonly ITextFormatter _formatter;

        public AndroidLogSink(ITextFormatter formatter) => _formatter = formatter;

        public void Emit(LogEvent logEvent)
        {
            using var writer = new StringWriter();
            _formatter.Format(logEvent, writer);
            var tag = logEvent.Properties.TryGetValue("SourceContext", out var context) && context is ScalarValue { Value: string source }
                ? source
                : string.Empty;
            var priority = logEvent.Level switch
            {
                LogEventLevel.Verbose => LogPriority.Verbose,
                LogEventLevel.Debug => LogPriority.Debug,
                LogEventLevel.Information => LogPriority.Info,
                LogEventLevel.Warning => LogPriority.Warn,
                LogEventLevel.Error => LogPriority.Error,
                _ => LogPriority.Assert,
            };
            Android.Util.Log.Println(priority, tag, writer.ToString());
        }
    }
}
