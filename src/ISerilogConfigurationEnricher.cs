/*
 * Lets injected components extend the Serilog configuration before the logger is built.
 */
using Serilog;


namespace DeepL.Utilities.Logging;


public interface ISerilogConfigurationEnricher
{
    Serilog.LoggerConfiguration Enrich( ILogger logger, Serilog.LoggerConfiguration config );
}
