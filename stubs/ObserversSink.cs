// Stand-in for WriteTo.Observers of the package Serilog.Sinks.Observable, which no registry serves.

using System.Reactive.Subjects;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog;


public static class ObserversSinkExtensions
{
    /// <summary>
    /// Adds a sink that pushes every event into an observable, which is handed to the callback for
    /// subscription.
    /// </summary>
    public static LoggerConfiguration Observers( this LoggerSinkConfiguration sinkConfiguration, Action<IObservable<LogEvent>> configureObservers )
    {
        var subject = new Subject<LogEvent>();
        configureObservers( subject );
        return sinkConfiguration.Sink( new ObserversSink( subject ) );
    }

    private sealed class ObserversSink : ILogEventSink
    {
        private readonly IObserver<LogEvent> observer;

        public ObserversSink( IObserver<LogEvent> observer )
        {
            this.observer = observer;
        }

        public void Emit( LogEvent logEvent )
        {
            this.observer.OnNext( logEvent );
        }
    }
}
