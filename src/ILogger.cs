/*
 * Defines the logging interface and its Serilog-backed implementation. Logger starts with a logger
 * that only queues events in memory. A background task then builds a logger that writes to debug
 * output and to an asynchronous rolling file, runs the registered enrichers over its
 * configuration, swaps it in and replays the queued events into it. Dispose and that background
 * step share a lock and the isDisposed flag, so no file logger is built after disposal.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using DeepL.Utilities.DI;
using DeepL.Utilities.Program;
using Serilog;
using Serilog.Events;


namespace DeepL.Utilities.Logging;


/// <summary>
/// Callers pass Serilog-style message templates with positional args; the severity helpers are
/// default implementations that forward to Log, so implementers must supply only the abstract
/// members.
/// </summary>
public interface ILogger : IDisposable
{
    void Log( Severity severity, string template, params object[] args );
    void Log( Severity severity, Exception? exception, string template, params object[] args );
    bool IsEnabled( Severity severity );
    /// <summary>
    /// Returns a handle whose disposal writes the matching end entry; CallerMemberName fills
    /// procedureName with the calling member's name when it is omitted.
    /// </summary>
    IDisposable LogStartAndEnd( Severity severity, [CallerMemberName] string procedureName = "" );
    void CloseAndFlush();

    void Debug( string template, params object[] args ) => Log( Severity.Debug, template, args );
    void Info( string template, params object[] args ) => Log( Severity.Info, template, args );
    void Warning( string template, params object[] args ) => Log( Severity.Warning, template, args );
    void Error( string template, params object[] args ) => Log( Severity.Error, template, args );
    void Fatal( string template, params object[] args ) => Log( Severity.Fatal, template, args );

    void Warning( Exception exception, string template, params object[] args ) => Log( Severity.Warning, exception, template, args );
    void Error( Exception exception, string template, params object[] args ) => Log( Severity.Error, exception, template, args );
    void Fatal( Exception exception, string template, params object[] args ) => Log( Severity.Fatal, exception, template, args );
}

internal sealed class Logger : ILogger, IContainerInstance
{
    /// <summary>
    /// Combined with the provider's DeepLLogDirectory to form the path of the active log file.
    /// </summary>
    private static readonly string logFileName = "deepl.log";
    private static readonly int fileSizeLimitBytes = 3_145_728; //3 mb
    /// <summary>
    /// Used only when the program arguments give no LogFileCountMax.
    /// </summary>
    private static readonly int retainedFileCountLimit = 3;

    private readonly IDateTimeSource dateTimeSource;
    /// <summary>
    /// Holds events written before the file logger exists; setting it to null after draining makes
    /// the observer's null-conditional Enqueue stop buffering.
    /// </summary>
    private ConcurrentQueue<Serilog.Events.LogEvent>? logsCache = new();
    /// <summary>
    /// First the buffering logger, then replaced by the file logger on the background task; Log and
    /// IsEnabled use whichever instance is current at the call.
    /// </summary>
    private Serilog.ILogger logger;
    private bool isDisposed;
    private readonly object disposeLock = new();


    public Logger( ILogFileProvider logFileProvider, IDateTimeSource dateTimeSource, IProgramArguments programArguments, Lazy<IEnumerable<ISerilogConfigurationEnricher>> configEnrichers )
    {
        this.dateTimeSource = dateTimeSource;

        // Serilog's default minimum level is Information, so Debug events are kept only while a
        // debugger is attached.
        var minimumLevel = System.Diagnostics.Debugger.IsAttached ? new Serilog.LoggerConfiguration().MinimumLevel.Debug() : new Serilog.LoggerConfiguration();
        // Capture all log events into an in-memory buffer until file sink is ready.
        logger = minimumLevel.WriteTo.Observers( events => events.Subscribe( e => logsCache?.Enqueue( e ) ) ).CreateLogger();

        // The Serilog Debug sink introduces significant latency and should be used for simple debugging only!
        Task.Run( () =>
        {
            var logFilePath = Path.Combine( logFileProvider.DeepLLogDirectory, logFileName );
            var minimumLevel = System.Diagnostics.Debugger.IsAttached ? new Serilog.LoggerConfiguration().MinimumLevel.Debug() : new Serilog.LoggerConfiguration();
            // Async moves file writes onto a background worker, and shared lets other processes
            // write the same file; once a file reaches 3,145,728 bytes a new one is started, and
            // LogFileCountMax files (3 by default) are kept.
            var config = minimumLevel.WriteTo.Debug( LogEventLevel.Debug ).WriteTo.Async( c => c.File(
                logFilePath,
                formatProvider: CultureInfo.InvariantCulture,
                fileSizeLimitBytes: fileSizeLimitBytes,
                shared: true,
                rollOnFileSizeLimit: true,
                retainedFileCountLimit: programArguments.LogFileCountMax ?? retainedFileCountLimit,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}" ) );

            // Skips building the file logger if Dispose already ran, so no new logger is created
            // after disposal; Dispose takes the same lock, so one that comes while the file logger
            // is built waits for it and disposes it.
            lock( this.disposeLock )
            {
                if( !this.isDisposed )
                {
                    // Enrich after the file destination has been added.
                    foreach( var enricher in configEnrichers.Value.ToList() )
                    {
                        // Reading configEnrichers.Value resolves the enrichers here; each one
                        // receives this Logger and the configuration so far and returns the
                        // configuration to continue with.
                        config = enricher.Enrich( this, config );
                    }

                    logger = config.CreateLogger();

                    // Replays the buffered events into the new logger while the lock is still
                    // held.
                    this.DrainInitialLogs();
                }
            }
        } );
    }

    public void Dispose()
    {
        lock( this.disposeLock )
        {
            (logger as IDisposable)?.Dispose();
            this.isDisposed = true;
        }
    }

    public void Log( Severity severity, string template, params object[] args ) => this.Log( severity, null, template, args );

    public void Log( Severity severity, Exception? exception, string template, params object[] args )
    {
        // Severity values outside the enum reach Serilog as Verbose.
        var serilogLevel = SeverityMapper.Map( severity );

        this.logger.Write( serilogLevel, exception, template, args );
    }

    public bool IsEnabled( Severity severity )
    {
        return this.logger.IsEnabled( SeverityMapper.Map( severity ) );
    }

    public IDisposable LogStartAndEnd( Severity severity, [CallerMemberName] string procedureName = "" )
    {
        // If Now is 10:00:00 here and 10:00:02.5 when the handle is disposed, the end entry
        // reports a duration of 00:00:02.5000000.
        var timestamp = this.dateTimeSource.Now;
        this.Log( severity, "Start {name}", procedureName );
        return Disposable.Create( () => this.Log( severity, "End {name} (duration: {timespan})", procedureName, ( this.dateTimeSource.Now - timestamp ).ToString() ) );
    }

    public void CloseAndFlush()
    {
        this.Dispose();
    }


    /// <summary>
    /// Dequeues in FIFO order, so replayed events keep their order and their own timestamps; a
    /// failure while writing is swallowed, and the finally block always detaches the queue.
    /// </summary>
    [SuppressMessage( "ReSharper", "UseDeconstruction" )]
    private void DrainInitialLogs()
    {
        if( this.logsCache is null )
        {
            return;
        }

        try
        {
            while( this.logsCache.TryDequeue( out var entry ) )
            {
                this.logger.Write( entry );
            }
        }
        catch
        {
            // ignore
        }
        finally
        {
            // Clean up the cache after draining
            this.logsCache.Clear();
            this.logsCache = null;
        }
    }
}
