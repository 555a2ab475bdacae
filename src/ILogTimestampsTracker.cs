/*
 * Exposes logged timestamps as a read-only collection that raises change notifications.
 */
using System.Collections.ObjectModel;

namespace DeepL.Utilities.Logging
{
    public interface ILogTimestampsTracker
    {
        ReadOnlyObservableCollection<ITimestamp> LoggedTimestamps { get; }
    }
}
