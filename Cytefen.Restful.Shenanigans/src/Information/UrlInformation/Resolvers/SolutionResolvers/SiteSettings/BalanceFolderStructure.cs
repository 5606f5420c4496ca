/*
 * Folder layouts numbered 0 to 3, where None is 0.
 */
namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;

public enum BalanceFolderStructure
{
    None = 0,
    CaseQueueYearMonthCaseNo = 1,
    CaseQueueCaseNo = 2,
    Name = 3
}
