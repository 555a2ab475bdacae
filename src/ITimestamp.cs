/*
 * Describes one logged timestamp: a label paired with an offset-aware time.
 */
using System;

namespace DeepL.Utilities.Logging
{
    public interface ITimestamp
    {
        string Label { get; }
        DateTimeOffset Stamp { get; }
    }
}
