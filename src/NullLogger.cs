/*
 * Implements ILogger as a shared singleton in which every member does nothing. IsEnabled returns
 * false, so callers that check it skip building log messages. The exception overloads of Warning,
 * Error and Fatal fall back to the interface defaults, which call the empty Log.
 */
using System.Reactive.Disposables;

namespace DeepL.Utilities.Logging;


public sealed class NullLogger : ILogger
{
    /// <summary>
    /// The private constructor makes this the only instance.
    /// </summary>
    public static readonly NullLogger Instance = new();

    private NullLogger()
    {
    }

    public void Log( Severity severity, string template, params object[] args )
    {
    }

    public void Log( Severity severity, Exception? exception, string template, params object[] args )
    {
    }

    /// <summary>
    /// Returns false for every severity.
    /// </summary>
    public bool IsEnabled( Severity severity )
    {
        return false;
    }

    public IDisposable LogStartAndEnd( Severity severity, string procedureName = "" )
    {
        return Disposable.Empty;
    }

    public void Debug( string template, params object[] args )
    {
    }

    public void Info( string template, params object[] args )
    {
    }

    public void Warning( string template, params object[] args )
    {
    }

    public void Error( string template, params object[] args )
    {
    }

    public void Fatal( string template, params object[] args )
    {
    }

    public void CloseAndFlush()
    {
    }

    public void Dispose()
    {
    }
}
