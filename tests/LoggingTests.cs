/*
 * Tests the logging library by building an Autofac container the way a caller does, with the test
 * instance registered as log-file provider, clock and program arguments. The settable Now lets a
 * test move the clock, and the gate in the DeepLLogDirectory getter lets a test hold back the file
 * sink while it logs. Results are checked by reading every .log file under a fresh temporary
 * directory, polled through WaitUntil. Dispose releases the last container built and deletes the
 * directory.
 */
using System.Collections.Concurrent;
using System.Collections.Specialized;
using Autofac;
using DeepL.Utilities;
using DeepL.Utilities.DI;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Program;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Logging.Tests;


/// <summary>
/// Each test builds the container as a caller does; the test itself supplies the log directory, the
/// clock and the program arguments.
/// </summary>
public sealed class LoggingTests : ILogFileProvider, IDateTimeSource, IProgramArguments, IDisposable
{
    private readonly string directory = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The gate starts set, so tests that never reset it are not blocked by the directory getter.
    /// </summary>
    private readonly ManualResetEventSlim directoryGate = new( true );
    private IContainer? container;

    /// <summary>
    /// Logger reads the directory on its background task, so holding the gate keeps its file sink
    /// from being built.
    /// </summary>
    public string DeepLLogDirectory
    {
        get
        {
            this.directoryGate.Wait();
            return this.directory;
        }
    }

    public string[] DeepLLogFileNames => [];
    public string[] AdditionalLogFileNames => [];
    /// <summary>
    /// A fixed starting instant makes the timestamps and durations in assertions predictable.
    /// </summary>
    public DateTimeOffset Now { get; set; } = new( 2026, 1, 1, 12, 0, 0, TimeSpan.Zero );
    public int? LogFileCountMax => null;

    [Fact]
    public void LoggerWritesStartupMessagesWithLaterOnesToItsFile()
    {
        // Resetting before Build means the logger cannot learn its directory yet, so the messages
        // below are logged before any file sink exists.
        this.directoryGate.Reset();
        var logger = this.Build().Resolve<ILogger>();
        logger.Info( "early {number}", 1 );
        logger.Warning( new InvalidOperationException( "broken" ), "early warning" );
        logger.Debug( "hidden" );
        // Debug is expected to be enabled only while a debugger is attached, which is why the
        // "hidden" line must stay out of the file in normal runs.
        Assert.Equal( System.Diagnostics.Debugger.IsAttached, logger.IsEnabled( Severity.Debug ) );
        Assert.True( logger.IsEnabled( Severity.Info ) );
        this.directoryGate.Set();

        WaitUntil( () => this.ReadLogs().Contains( "early warning" ) );
        logger.Error( "later" );
        WaitUntil( () => this.ReadLogs().Contains( "later" ) );

        var content = this.ReadLogs();
        // DeepLLogFileNames is empty here, yet the early and later messages must share exactly one
        // file.
        Assert.Single( Directory.GetFiles( this.directory ) );
        Assert.Contains( "[INF] early 1", content );
        Assert.Contains( "[WRN] early warning" + Environment.NewLine + "System.InvalidOperationException: broken", content );
        Assert.Contains( "[ERR] later", content );
        Assert.DoesNotContain( "hidden", content );
    }

    [Fact]
    public void LogStartAndEndWritesTheDurationOfTheClock()
    {
        var logger = this.Build().Resolve<ILogger>();
        using( logger.LogStartAndEnd( Severity.Info ) )
        {
            // Moving the clock 90 seconds inside the scope yields the duration 00:01:30 asserted
            // below.
            this.Now += TimeSpan.FromSeconds( 90 );
        }

        WaitUntil( () => this.ReadLogs().Contains( "(duration:" ) );
        var content = this.ReadLogs();
        Assert.Contains( "[INF] Start LogStartAndEndWritesTheDurationOfTheClock", content );
        // Both lines carry the name of the calling test method.
        Assert.Contains( "[INF] End LogStartAndEndWritesTheDurationOfTheClock (duration: 00:01:30)", content );
    }

    [Fact]
    public void EnricherGetsTheLoggerAndItsSinkReceivesTheEvents()
    {
        var enricher = new SinkEnricher();
        var logger = this.Build( enricher ).Resolve<ILogger>();
        logger.Info( "to the enricher" );

        // Events reach the enricher's sink asynchronously, so wait for the first one.
        WaitUntil( () => !enricher.Events.IsEmpty );
        Assert.Same( logger, enricher.Logger );
        Assert.Equal( "to the enricher", Assert.Single( enricher.Events ).MessageTemplate.Text );
    }

    [Fact]
    public void ProgramLoggerWritesPrefixedLinesToItsOwnFile()
    {
        // The application-data folder follows XDG_CONFIG_HOME on Linux.
        Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", this.directory );
        // Built directly, not resolved, so it writes under XDG_CONFIG_HOME rather than the
        // provider's directory.
        ILogger logger = new ProgramLogger();
        logger.Info( "run {step}", "one" );
        using( logger.LogStartAndEnd( Severity.Info ) )
        {
        }
        logger.CloseAndFlush();

        var content = this.ReadLogs();
        // The pattern requires a double space and then a bracketed four-digit field before the
        // message.
        Assert.Matches( @"\[INF\]  \[\d{4}\] run one", content );
        // Unlike the container's logger, this one writes no Start line for LogStartAndEnd.
        Assert.DoesNotContain( "Start", content );
    }

    [Fact]
    public void NullLoggerIsDisabledAndDiscardsEverything()
    {
        ILogger logger = NullLogger.Instance;
        foreach( var severity in Enum.GetValues<Severity>() )
        {
            Assert.False( logger.IsEnabled( severity ) );
            // Passing an exception at every severity checks that nothing throws while disabled.
            logger.Log( severity, new Exception(), "message" );
        }
        logger.Debug( "message" );
        logger.Info( "message" );
        logger.Warning( "message" );
        logger.Error( new Exception(), "message" );
        logger.Fatal( "message" );
        logger.LogStartAndEnd( Severity.Info ).Dispose();
        logger.CloseAndFlush();
    }

    [Fact]
    public void LoggedTimestampsAppearInOrderWithTheStampsOfTheClock()
    {
        var container = this.Build();
        var tracker = container.Resolve<ILogTimestampsTracker>();
        var changes = 0;
        ( (INotifyCollectionChanged)tracker.LoggedTimestamps ).CollectionChanged += ( _, _ ) => changes++;

        var start = this.Now;
        container.Resolve<ILogTimestamps>().LogTimestamp( "first" );
        this.Now += TimeSpan.FromSeconds( 5 );
        container.Resolve<ILogTimestamps>().LogTimestamp( "second" );

        // Entries keep insertion order and carry the clock value at the moment of each call.
        Assert.Equal( [ ( "first", start ), ( "second", start.AddSeconds( 5 ) ) ], tracker.LoggedTimestamps.Select( t => ( t.Label, t.Stamp ) ) );
        Assert.Equal( 2, changes );
    }

    [Theory]
    [InlineData( "https://s.deepl.dev/v1/translate", Severity.Debug )]
    [InlineData( "https://example.org/redirect?to=s.deepl.com", Severity.Debug )]
    [InlineData( "https://example.org/v1/translate", Severity.Info )]
    public void UrlFilterLowersListedHostsToDebug( string url, Severity expected )
    {
        var filter = this.Build().Resolve<IUrlLoggingFilter>();
        Assert.Equal( expected, filter.DetermineSeverity( url ) );
        // IsFiltered must be true exactly when the severity is lowered to Debug; the second case
        // has the listed host only in the query string and still expects Debug.
        Assert.Equal( expected == Severity.Debug, filter.IsFiltered( url ) );
    }

    public void Dispose()
    {
        // Null when a test never called Build, as the ProgramLogger and NullLogger tests do.
        this.container?.Dispose();
        Directory.Delete( this.directory, true );
    }

    private IContainer Build( params ISerilogConfigurationEnricher[] enrichers )
    {
        var builder = new ContainerBuilder();
        builder.RegisterAssemblyTypes( typeof( ILogger ).Assembly ).AssignableTo<IContainerInstance>().AsImplementedInterfaces().SingleInstance();
        // ExternallyOwned keeps the container from disposing this test object, whose own Dispose
        // disposes the container and would otherwise run again.
        builder.RegisterInstance( this ).As<ILogFileProvider, IDateTimeSource, IProgramArguments>().ExternallyOwned();
        foreach( var enricher in enrichers )
        {
            builder.RegisterInstance( enricher ).As<ISerilogConfigurationEnricher>();
        }
        // Stores the container for Dispose; a second Build in one test would replace the first,
        // leaving it undisposed.
        return this.container = builder.Build();
    }

    /// <summary>
    /// Logger builds its file sink on a background task, so the tests poll, for ten seconds at most.
    /// </summary>
    private static void WaitUntil( Func<bool> condition )
    {
        // Gives up silently after 100 tries of 100 ms, leaving the assertions that follow to
        // report the failure.
        for( var attempt = 0; attempt < 100 && !condition(); attempt++ )
        {
            Thread.Sleep( 100 );
        }
    }

    private string ReadLogs()
    {
        // Searches subdirectories too, since the ProgramLogger writes below the application-data
        // folder.
        return string.Concat( Directory.GetFiles( this.directory, "*.log", SearchOption.AllDirectories ).Select( path =>
        {
            // Sharing ReadWrite and Delete lets the file be read while the logger still holds it
            // open.
            using var reader = new StreamReader( new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete ) );
            return reader.ReadToEnd();
        } ) );
    }

    private sealed class SinkEnricher : ISerilogConfigurationEnricher, ILogEventSink
    {
        public ILogger? Logger { get; private set; }
        public ConcurrentQueue<LogEvent> Events { get; } = new();

        public Serilog.LoggerConfiguration Enrich( ILogger logger, Serilog.LoggerConfiguration config )
        {
            // Records which logger was passed, then adds itself as a sink so it receives every
            // event.
            this.Logger = logger;
            return config.WriteTo.Sink( this );
        }

        public void Emit( LogEvent logEvent )
        {
            // A concurrent queue lets the test poll Events while the logger emits from another
            // thread.
            this.Events.Enqueue( logEvent );
        }
    }
}
