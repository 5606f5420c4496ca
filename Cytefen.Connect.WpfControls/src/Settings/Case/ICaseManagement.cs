/*
 * Top-level case settings, holding the list of case buckets.
 */
namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface ICaseManagement
{
ICaseBucketList CaseBuckets { get; set; }

}
}
