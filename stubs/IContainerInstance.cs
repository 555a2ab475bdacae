// Stand-in for the marker interface of the maker's dependency-injection library, which no registry serves.

namespace DeepL.Utilities.DI;


/// <summary>
/// Marks a class that the container registers under the interfaces it implements.
/// </summary>
public interface IContainerInstance
{
}
