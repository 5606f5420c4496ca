/*
 * Securable role levels numbered 0 to 3, from None up to Owner.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Permission;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum SecurableRoleType
{
    None = 0,
    View = 1,
    Edit = 2,
    Owner = 3
}
