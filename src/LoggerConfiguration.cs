namespace DeepL.Utilities.Logging
{
    /// <summary>
    /// Configuration settings for the logger.
    /// </summary>
    public sealed class LoggerConfiguration
    {
        /// <summary>
        /// The Sentry logger configuration settings.
        /// </summary>
        public ISentryLoggerConfig SentryLoggerConfig { get; }

        /// <summary>
        /// A logs directory provider.
        /// </summary>
        public ILogDirectoryProvider LogDirectoryProvider { get; }

        /// <summary>
        /// Creates a new logger configuration.
        /// </summary>
        /// <param name="sentryLoggerConfig">The Sentry configuration settings.</param>
        /// <param name="logDirectoryProvider">Provides the logs directory.</param>
        public LoggerConfiguration(ISentryLoggerConfig sentryLoggerConfig, ILogDirectoryProvider logDirectoryProvider)
        {
            // Both arguments are stored as given without null checks, so a missing Sentry config
            // or directory provider only surfaces when a consumer reads the property.
            this.SentryLoggerConfig = sentryLoggerConfig;
            // The properties are get-only, so one configuration instance always keeps the same
            // Sentry settings and directory provider.
            this.LogDirectoryProvider = logDirectoryProvider;
        }
    }
}
