/*
 * Writes program-level logs straight to a fixed per-user file, without waiting for any injected
 * provider. Each instance picks a random id and prefixes it to every message template. Because
 * several processes may share the file, this prefix tells their lines apart. LogStartAndEnd does
 * nothing here, and CloseAndFlush disposes the Serilog logger.
 */
using System.Globalization;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using Serilog;
using Serilog.Events;


namespace DeepL.Utilities.Logging;


public sealed class ProgramLogger : ILogger
{
    private static readonly int fileSizeLimitBytes = 3_145_728; //3 mb
    private static readonly int retainedFileCountLimit = 3;

    private readonly Serilog.ILogger logger;
    private readonly int programId;
    /// <summary>
    /// For id 4821 the template "Started" becomes " [4821] Started"; the square brackets are not
    /// template placeholders.
    /// </summary>
    private string LogPrefix => $" [{programId}] ";


    public ProgramLogger()
    {
        // Seeded from the current millisecond; the upper bound of Next is exclusive, so ids range
        // from 1000 to 9998.
        this.programId = new Random( DateTime.Now.Millisecond ).Next( 1000, 9999 );

        {
            // Initialize program logger directly to local user directory to avoid interference with parallel execution
            // and longer initialization / retrieval from injected dependency (e.g. ILogFileProvider)
            var logFilePath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ),
                "DeepL_SE", "logs", "deepl-program.log" );
            // Serilog's default minimum level is Information, so Debug events are kept only while
            // a debugger is attached.
            var minimumLevel = System.Diagnostics.Debugger.IsAttached ? new Serilog.LoggerConfiguration().MinimumLevel.Debug() : new Serilog.LoggerConfiguration();
            this.logger = minimumLevel.WriteTo.Debug( LogEventLevel.Debug ).WriteTo.Async( c => c.File(
                    logFilePath,
                    formatProvider: CultureInfo.InvariantCulture,
                    fileSizeLimitBytes: fileSizeLimitBytes,
                    shared: true,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: retainedFileCountLimit,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}" ) )
                .CreateLogger();
        }
    }

    public void Log( Severity severity, string template, params object[] args ) => this.Log( severity, null, template, args );

    public void Log( Severity severity, Exception? exception, string template, params object[] args )
    {
        var serilogLevel = SeverityMapper.Map( severity );

        // The prefix is joined to the template itself, so args still bind to the template's own
        // placeholders.
        this.logger.Write( serilogLevel, exception, this.LogPrefix + template, args );
    }

    public bool IsEnabled( Severity severity )
    {
        return this.logger.IsEnabled( SeverityMapper.Map( severity ) );
    }

    public IDisposable LogStartAndEnd( Severity severity, [CallerMemberName] string procedureName = "" )
    {
        // Returns an empty handle, so no start or end entries are written.
        return Disposable.Empty;
    }

    public void CloseAndFlush()
    {
        this.Dispose();
    }

    public void Dispose()
    {
        (logger as IDisposable)?.Dispose();
    }
}
