/*
 * Immutable ITimestamp whose label and time are set once in the constructor and never changed.
 */
using System;

namespace DeepL.Utilities.Logging
{
    public class Timestamp : ITimestamp
    {
        public string Label { get; }
        public DateTimeOffset Stamp { get; }

        public Timestamp(string label, DateTimeOffset stamp)
        {
            this.Label = label;
            this.Stamp = stamp;
        }
    }
}
