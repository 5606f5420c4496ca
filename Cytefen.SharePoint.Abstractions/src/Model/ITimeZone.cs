/*
 * Describes a time zone by its numeric id, its description and its bias offsets.
 */
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    [PublicAPI]
    public interface ITimeZone
    {
        int Id { get; }
        string Description { get; }
        int Bias { get; }
        int DaylightBias { get; }
        int StandardBias { get; }
    }
}
