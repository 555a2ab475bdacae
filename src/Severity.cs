/*
 * Lists the severity levels that callers pass to ILogger.
 */
namespace DeepL.Utilities.Logging;

public enum Severity
{
    Debug,
    Info,
    Warning,
    Error,
    Fatal,
}
