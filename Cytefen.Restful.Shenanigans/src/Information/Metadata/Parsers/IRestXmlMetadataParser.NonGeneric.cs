using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;

/// <summary>
/// A metadata parser whose result type is only known at run time, so parsers of every type can be
/// kept in one index.
/// </summary>
[PublicAPI]
public interface IRestXmlMetadataParser : IRestXmlMetadataParser<object>
{
}
