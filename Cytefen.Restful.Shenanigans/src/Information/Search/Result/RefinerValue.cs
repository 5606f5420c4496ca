/*
 * Carries one refiner entry from search results: a hit count with name, token and value strings,
 * all settable only inside the assembly.
 */
namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

public class RefinerValue
{
    public int RefinementCount { get; internal set; }
    public string? RefinementName { get; internal set; }
    public string? RefinementToken { get; internal set; }
    public string? RefinementValue { get; internal set; }
}
