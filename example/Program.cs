using Autofac;
using DeepL.Utilities;
using DeepL.Utilities.DI;
using DeepL.Utilities.Logging;
using DeepL.Utilities.Program;

namespace Logging.Example;


/// <summary>
/// Does the caller's part: builds the container, supplying the log directory of the first argument,
/// the system clock and no program arguments, then logs a request for each further argument.
/// </summary>
internal sealed class Program : ILogFileProvider, IDateTimeSource, IProgramArguments
{
    private Program( string logDirectory )
    {
        this.DeepLLogDirectory = logDirectory;
    }

    public string DeepLLogDirectory { get; }
    public string[] DeepLLogFileNames => [ "deepl.log" ];
    public string[] AdditionalLogFileNames => [];
    public DateTimeOffset Now => DateTimeOffset.Now;
    public int? LogFileCountMax => null;

    public static int Main( string[] args )
    {
        if( args.Length == 0 )
        {
            Console.Error.WriteLine( "usage: dotnet run --project example -- <log directory> <address>..." );
            return 1;
        }

        var caller = new Program( args[ 0 ] );
        var builder = new ContainerBuilder();
        builder.RegisterAssemblyTypes( typeof( ILogger ).Assembly ).AssignableTo<IContainerInstance>().AsImplementedInterfaces().SingleInstance();
        builder.RegisterInstance( caller ).As<ILogFileProvider, IDateTimeSource, IProgramArguments>();
        using var container = builder.Build();

        var logger = container.Resolve<ILogger>();
        var filter = container.Resolve<IUrlLoggingFilter>();
        var timestamps = container.Resolve<ILogTimestamps>();
        using( logger.LogStartAndEnd( Severity.Info ) )
        {
            foreach( var url in args.Skip( 1 ) )
            {
                logger.Log( filter.DetermineSeverity( url ), "Request {url}", url );
                timestamps.LogTimestamp( url );
            }
        }

        foreach( var timestamp in container.Resolve<ILogTimestampsTracker>().LoggedTimestamps )
        {
            Console.WriteLine( $"{timestamp.Label} {timestamp.Stamp:O}" );
        }

        ILogger programLogger = new ProgramLogger();
        programLogger.Info( "Example logged {count} addresses", args.Length - 1 );
        programLogger.CloseAndFlush();

        // Logger builds its file sink on a background task: wait, ten seconds at most, until the
        // End line, the last one logged, is in the file.
        var logFile = Path.Combine( caller.DeepLLogDirectory, caller.DeepLLogFileNames[ 0 ] );
        for( var attempt = 0; attempt < 100 && !( File.Exists( logFile ) && File.ReadAllText( logFile ).Contains( "End Main" ) ); attempt++ )
        {
            Thread.Sleep( 100 );
        }
        logger.CloseAndFlush();
        Console.Write( File.ReadAllText( logFile ) );
        return 0;
    }
}
