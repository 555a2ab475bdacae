namespace DeepL.Utilities.Logging;

internal class AssemblyInfo
{
}
