/*
 * Three values: Auto is 0 and the default, NewExperience is 1 and ClassicExperience is 2.
 */
namespace Cytefen.Model.Enums
{
    public enum ListExperience
    {
        Auto,
        NewExperience,
        ClassicExperience
    }
}
