/*
 * Exposes the settings that a Sentry-backed logger reads.
 */
namespace DeepL.Utilities.Logging;

public interface ISentryLoggerConfig
{
    bool IsEmpty { get; }
    string Dsn { get; }
    string Environment { get; }
}
