/*
 * Process-wide license state, Invalid until some code assigns it.
 */
namespace Cytefen.Connect.Controllers.Model
{
    public static class LicenseStateHolder
    {
        public static LicenseState LicenseState { get; set; } = LicenseState.Invalid;
    }
}
