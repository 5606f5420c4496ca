/*
 * Supplies the fixed user schema: four fields keyed by internal name, and one display view whose
 * Id follows the given location.
 */
namespace Cytefen.LocationData.SharePoint.Schema.Users
{
    using Fields;
    using LocationInfo;

    using Cytefen.LocationData.Abstraction.Schema.Information;

    using System.Collections.Generic;
    using System.Linq;

    class SharePointUserSchemaProvider
    {
        #region Static Fields and Constants
        private static readonly IReadOnlyList<IField> UserFields = new IField[]
        {
            new TitleField(),
            new EmailField(),
            new LoginNameField(),
            new DescriptionField()
        };

        private static readonly IReadOnlyList<IView> Views = new IView[]
        {
            new DisplayView()
        };
        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// ToDictionary throws on a duplicate key, so each field needs a distinct InternalName.
        /// Each call builds a new dictionary over the same shared field instances.
        /// </summary>
        public static IReadOnlyDictionary<string, IField> GetFields()
        {
            return UserFields.ToDictionary(f => f.InternalName, v => v);
        }

        public static IReadOnlyList<IView> GetViews(SharePointLocationInformation listLocationInformation, string type)
        {
            // Id falls back to "userdisplay" when the location information or its LocationUrl is
            // null; each call returns a new one-element array.
            var displayView = new DisplayView {Id = listLocationInformation?.LocationUrl ?? "userdisplay"};
            return new[] {displayView};
        }
        #endregion
    }
}
