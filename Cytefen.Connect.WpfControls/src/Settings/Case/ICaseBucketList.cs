/*
 * Holds case buckets loaded from XML text; Add and Remove return a string, and GenerateXml returns
 * XML for the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cytefen.Connect.WpfControls.Settings.Case
{
    public interface ICaseBucketList : IEnumerable<ICaseBucket>
{
List<ICaseBucket> CaseBuckets { get;set; }
void Load(string caseXml);
string Add(ICaseBucket caseBucket);
string Remove(ICaseBucket caseBucket);
string GenerateXml();
new IEnumerator<ICaseBucket> GetEnumerator();
}
}
