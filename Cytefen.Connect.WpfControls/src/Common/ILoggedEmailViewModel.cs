namespace Cytefen.Connect.WpfControls.Common
{
    using Cytefen.Connect.WpfControls.Recommendations;

    /// <summary>
    /// A logged e-mail shown by LoggedEmailDetails; its template binds to the object itself. A drop
    /// on its root folder uploads to the folder of LogSuggestionData.
    /// </summary>
    public interface ILoggedEmailViewModel
    {
        IRecommendationItem LogSuggestionData { get; }
    }
}
