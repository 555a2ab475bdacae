using Serilog.Events;

namespace DeepL.Utilities.Logging;


internal static class SeverityMapper
{
    /// <summary>
    /// Info maps to Information, and the other named levels keep the same name; any value outside
    /// the enum falls through to Verbose.
    /// </summary>
    public static LogEventLevel Map( Severity severity ) => severity switch
    {
        Severity.Debug => LogEventLevel.Debug,
        Severity.Info => LogEventLevel.Information,
        Severity.Warning => LogEventLevel.Warning,
        Severity.Error => LogEventLevel.Error,
        Severity.Fatal => LogEventLevel.Fatal,
        var _ => LogEventLevel.Verbose,
    };
}
