/*
 * Groups four getter kind names as compile-time string constants, each equal to its own field
 * name.
 */
namespace Cytefen.Connect.Controllers.DataSource.Getters
{
    internal static class GetterTypes
    {
        public const string FieldValue = "FieldValue";
        public const string EnsureAbsoluteUrl = "EnsureAbsoluteUrl";
        public const string PostFix = "PostFix";
        public const string CurrentUser = "CurrentUser";
    }
}
