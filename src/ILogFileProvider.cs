/*
 * Supplies the log directory and log file names to logging code.
 */
namespace DeepL.Utilities.Logging;


public interface ILogFileProvider
{
    string DeepLLogDirectory { get; }
    string[] DeepLLogFileNames { get; }
    string[] AdditionalLogFileNames { get; }
}
