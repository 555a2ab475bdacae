/*
 * Downgrades log entries for matching URLs to Debug.
 */
using DeepL.Utilities.DI;

namespace DeepL.Utilities.Logging;


public interface IUrlLoggingFilter
{
    Severity DetermineSeverity( string url );
    bool IsFiltered( string url );
}

internal sealed class UrlLoggingFilter : IUrlLoggingFilter, IContainerInstance
{
    private static readonly string[] urlFilter = { "s.deepl.dev", "s.deepl.com" };

    /// <summary>
    /// Matching URLs get Debug, and all others get Info.
    /// </summary>
    public Severity DetermineSeverity( string url )
    {
        return this.IsFiltered( url ) ? Severity.Debug : Severity.Info;
    }

    public bool IsFiltered( string url )
    {
        return urlFilter.Any( url.Contains );
    }
}
