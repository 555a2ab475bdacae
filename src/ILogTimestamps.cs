namespace DeepL.Utilities.Logging
{
    /// <summary>
    /// Write side for timestamps; reading them goes through ILogTimestampsTracker.
    /// </summary>
    public interface ILogTimestamps
    {
        /// <summary>
        /// Logs a label alongside the current time.
        /// </summary>
        /// <param name="label">The label to use.</param>
        void LogTimestamp(string label);
    }
}
