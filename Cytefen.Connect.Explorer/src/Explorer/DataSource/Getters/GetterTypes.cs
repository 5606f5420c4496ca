/*
 * String values for the Type attribute of getter schema elements, compared exactly by
 * GetterFactory.
 */
namespace Cytefen.Connect.Explorer.DataSource.Getters
{
    internal class GetterTypes
    {
        public const string FieldValue = "FieldValue";
        public const string EnsureAbsoluteUrl = "EnsureAbsoluteUrl";
        public const string PostFix = "PostFix";
        public const string CurrentUser = "CurrentUser";
    }
}
