// Stand-in for the clock interface of the maker's libraries, which no registry serves.

namespace DeepL.Utilities;


/// <summary>
/// Source of the current time.
/// </summary>
public interface IDateTimeSource
{
    DateTimeOffset Now { get; }
}
