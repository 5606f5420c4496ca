namespace Cytefen.Restful.Shenanigans.Metadata.FieldValueCoercers
{
    public partial class ContentTypeFieldValueCoercer : IMetadataSetterJsonFieldValueCoercer
    {
    }
}
