/*
 * Bit flags combined with OR: User 1, DistributionList 2, SecurityGroup 4 and SharePointGroup 8;
 * All is 15 and None is 0.
 */
using System;

namespace Cytefen.Model.Enums
{
    [Flags]
    public enum PrincipalType
    {
        None = 0,
        User = 1,
        DistributionList = 2,
        SecurityGroup = 4,
        SharePointGroup = 8,
        All = User | DistributionList | SecurityGroup | SharePointGroup,
    }
}
