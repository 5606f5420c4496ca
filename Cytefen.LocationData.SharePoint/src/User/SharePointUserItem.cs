using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Fields;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.Schema.Users;
using Cytefen.LocationData.SharePoint.User.FieldValues;
using Cytefen.LocationData.SharePoint.User.Information;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.User
{
    /// <summary>
    /// A site user found by the user handler, with read-only values taken from the user's
    /// information (title, e-mail, login name, description).
    /// </summary>
    internal class SharePointUserItem : IHandlerItem, IFieldValuesItem
    {
        private Dictionary<string, IFieldValue> _fieldValues;

        public SharePointUserItem([NotNull] SharePointUserHandler handler, [NotNull] ISharePointUserInformation sharePointUserInformation)
        {
            MyHandler = handler ?? throw new ArgumentNullException(nameof(handler));
            SharePointUserInformation = sharePointUserInformation ?? throw new ArgumentNullException(nameof(sharePointUserInformation));
        }

        public SharePointUserHandler MyHandler { get; }

        public ISharePointUserInformation SharePointUserInformation { get; }

        public IHandler Handler => MyHandler;

        /// <summary>
        /// A user is no location of its own.
        /// </summary>
        public ILocationInformation LocationInformation => null;

        public IReadOnlyDictionary<string, IFieldValue> FieldValues => _fieldValues;

        /// <summary>
        /// Built once, from the user schema fields.
        /// </summary>
        internal void CreateFieldValueCollection()
        {
            if (_fieldValues != null)
                return;

            _fieldValues = new Dictionary<string, IFieldValue>();
            foreach (var field in SharePointUserSchemaProvider.GetFields().Values)
            {
                var fieldValue = new UserFieldValue(field, this);
                fieldValue.ReadValuesFromItem();
                _fieldValues.Add(field.InternalName, fieldValue);
            }
        }
    }
}
