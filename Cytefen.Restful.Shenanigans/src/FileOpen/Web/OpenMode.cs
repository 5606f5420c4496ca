namespace Cytefen.Restful.Shenanigans.FileOpen.Web;

/// <summary>
/// How a document is opened in the browser.
/// </summary>
public enum OpenMode
{
    /// <summary>
    /// Readonly mode.
    /// </summary>
    ReadOnly,

    /// <summary>
    /// Edit mode.
    /// </summary>
    Edit,

    /// <summary>
    /// EmbedView mode, e.g. read only with no toolbar or file navigation
    /// </summary>
    EmbedView
}
