// Stand-in for the program-arguments interface of the maker's libraries, which no registry serves.

namespace DeepL.Utilities.Program;


/// <summary>
/// Arguments given to the program at start.
/// </summary>
public interface IProgramArguments
{
    /// <summary>
    /// How many log files to keep; null keeps the logger's default.
    /// </summary>
    int? LogFileCountMax { get; }
}
