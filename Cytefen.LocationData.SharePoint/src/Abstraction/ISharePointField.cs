/*
 * Adds SharePoint details to the schema field contract: a numeric field kind and, for lookup
 * fields, the shown column plus the source web and list ids.
 */
using System;
using Cytefen.LocationData.Abstraction.Schema.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Abstraction
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal interface ISharePointField : IField
    {
        int FieldTypeKind { get; }
        string ShowField { get; }
        Guid LookupWebId { get; }
        Guid LookupList { get; }
    }
}
