using System.Collections.ObjectModel;
using DeepL.Utilities.DI;

namespace DeepL.Utilities.Logging;


/// <summary>
/// Keeps the logged timestamps; the container serves the one instance for both the write side and
/// the read-only view.
/// </summary>
internal sealed class LogTimestamps : ILogTimestamps, ILogTimestampsTracker, IContainerInstance
{
    private readonly IDateTimeSource dateTimeSource;
    private readonly ObservableCollection<ITimestamp> timestamps = new();


    public LogTimestamps( IDateTimeSource dateTimeSource )
    {
        this.dateTimeSource = dateTimeSource;
        this.LoggedTimestamps = new ReadOnlyObservableCollection<ITimestamp>( this.timestamps );
    }

    public ReadOnlyObservableCollection<ITimestamp> LoggedTimestamps { get; }

    public void LogTimestamp( string label )
    {
        this.timestamps.Add( new Timestamp( label, this.dateTimeSource.Now ) );
    }
}
