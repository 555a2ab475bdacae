namespace DeepL.Utilities.Logging
{
    /// <summary>
    /// Provides the local logs directory.
    /// </summary>
    public interface ILogDirectoryProvider
    {
        /// <summary>
        /// Path where log files are written; implementations decide where it points.
        /// </summary>
        string LogDirectory { get; }
    }
}
