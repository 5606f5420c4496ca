/*
 * Exposes one list field's metadata from a FieldInformation and decides the type name callers see.
 * Fields whose JSLink names the auto-complete script report "CytefenLookup" unless configured off.
 * That type name then drives GetLookupContainer, which finds where lookup values come from.
 * Lookups resolve to a list by id, user fields to the site's user handler, and auto-complete
 * fields to the list named in settings parsed lazily from the field's schema XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Logging;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Schema.List.CytefenAutoComplete;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.List
{
	/// <summary>
	/// Wraps one field's settings for a list location and maps custom auto-complete fields to the
	/// type name "CytefenLookup".
	/// </summary>
	internal class SharePointListField : BaseSharePointField, Abstraction.ISharePointField
	{
		[NotNull]
		private readonly FieldInformation _fieldInformation;
		private readonly SharePointLocationInformation _sharePointLocationInformation;

		[NotNull]
		private readonly SharePointDataSource _sharePointDataSource;

		private readonly ILogger _logger;

		private const string CytefenAutoCompleteJsLinkFileName = "cytefen.fields.autocompletelookup.js";

		public SharePointListField(
			[NotNull] FieldInformation fieldInformation,
			SharePointLocationInformation sharePointLocationInformation,
			[NotNull] SharePointDataSource sharePointDataSource)
		{
			// Only the field information and the data source are checked for null; the location is
			// stored as given and is used later by GetLookupContainer.
			_fieldInformation = fieldInformation ?? throw new ArgumentNullException(nameof(fieldInformation));
			_sharePointLocationInformation = sharePointLocationInformation;
			_sharePointDataSource = sharePointDataSource ?? throw new ArgumentNullException(nameof(sharePointDataSource));
		}

		public object Id { get; }
		public string Title => _fieldInformation.Title;
		public string InternalName => _fieldInformation.InternalName;

		public override string TypeAsString
		{
			get
			{
				// DocIcon and DocLink are tested before the JSLink check, so they keep these names
				// even if their JSLink names the auto-complete script.
				if (InternalName == "DocIcon")
					return "DocIcon";

				if (InternalName == "DocLink")
					return "DocLink";

				// A JSLink that names the file anywhere, also at its start, marks an auto-complete
				// field; a field listed in DisableForFields keeps its stored type.
				if (_fieldInformation.JSLink?.IndexOf(CytefenAutoCompleteJsLinkFileName, StringComparison.CurrentCultureIgnoreCase) >= 0 &&
					!_sharePointDataSource.SharePointDataSourceOptions.List.CytefenAutoComplete.DisableForFields.Contains(
						InternalName))
					return "CytefenLookup";

				return _fieldInformation.TypeAsString;
			}
		}

		public override bool Required => _fieldInformation.Required;
		public bool Sortable => _fieldInformation.Sortable;
		public string DefaultValue => _fieldInformation.DefaultValue;

		public Task<IContainerLocation> GetLookupContainer()
		{
			switch (TypeAsString)
			{
				case "Lookup":
				case "LookupMulti":
					if (LookupList == Guid.Empty)
					{
						throw new NotImplementedException();
					}

					// A lookup with a list id leaves the switch and is resolved below by list id
					// and web id.
					break;
				case "User":
				case "UserMulti":
				{
					// User fields resolve to the user handler of the site that holds this field's
					// list.
					return Task.FromResult(
						_sharePointDataSource.SharePointHandlerItemProvider
							.GetListHandlerBySharePointLocationInfo(_sharePointLocationInformation).SiteHandler
							.GetUserHandler());
				}

				case "CytefenLookup":
				{
					var authority = _sharePointLocationInformation.LocationUrl.GetAuthority();
					// Both reads of CytefenAutoCompleteSettings return the same cached instance
					// because the type here is "CytefenLookup". The path is TargetWebUrl +
					// "/lists/" + TargetListRootFolderName, e.g. "/sites/a" and "Items" give
					// "/sites/a/lists/Items".
					var targetWebUrl = CytefenAutoCompleteSettings.TargetWebUrl + "/lists/" + CytefenAutoCompleteSettings.TargetListRootFolderName;

					// A URL that IsAbsoluteUrl rejects gets the authority of this field's own
					// location prepended, so the target list is looked up on the same host.
					if (!targetWebUrl.IsAbsoluteUrl())
						targetWebUrl = authority + targetWebUrl;

					var targetLocation = new SharePointLocationInformation(targetWebUrl);

					return _sharePointDataSource.GetContainerLocation(targetLocation);
				}
				default:
					throw new NotImplementedException();
			}

			// Reached only for Lookup and LookupMulti with a non-empty list id. The list handler
			// for this field's location supplies the site, whose GetListById finds the target
			// list, with LookupWebId naming its web.
			return _sharePointDataSource.SharePointHandlerItemProvider
				.GetListHandlerBySharePointLocationInfo(_sharePointLocationInformation).SiteHandler.GetListById(LookupList,
					LookupWebId);
		}

		public override bool AllowMultipleValues => _fieldInformation.AllowMultipleValues;

		public override IReadOnlyList<string> Choices => _fieldInformation.Choices;

		public override bool ReadOnly => _fieldInformation.ReadOnlyField;
		public int FieldTypeKind => _fieldInformation.FieldTypeKind;
		public string ShowField => _fieldInformation.LookupField;
		public Guid LookupWebId => _fieldInformation.LookupWebId;

		public Guid LookupList
		{
			get
			{
				// A missing list id maps to Guid.Empty, which GetLookupContainer checks for. Any
				// other value must parse as a GUID, or Guid.Parse throws FormatException.
				if (_fieldInformation.LookupList == null)
					return Guid.Empty;

				return Guid.Parse(_fieldInformation.LookupList);
			}
		}

		/// <summary>
		/// Backing field for the lazily parsed settings; it stays null until the first read on a
		/// "CytefenLookup" field.
		/// </summary>
		private CytefenAutoCompleteSettings _cytefenAutoCompleteSettings;

		/// <summary>
		/// Null for every type but "CytefenLookup"; the settings are parsed from the schema XML
		/// once and then reused.
		/// </summary>
		public CytefenAutoCompleteSettings CytefenAutoCompleteSettings =>
			TypeAsString != "CytefenLookup"
				? null
				: _cytefenAutoCompleteSettings ?? (_cytefenAutoCompleteSettings =
					Schema.List.CytefenAutoComplete.CytefenAutoCompleteSettings.CreateFromXml(
						_fieldInformation.SchemaXml, _sharePointDataSource.Logger));

		public bool ShowInEditForm => _fieldInformation.ShowInEditForm;
		public bool ShowInNewForm => _fieldInformation.ShowInNewForm;
		public bool ShowInDisplayForm => _fieldInformation.ShowInDisplayForm;
		public bool Hidden => _fieldInformation.Hidden;
	}
}
