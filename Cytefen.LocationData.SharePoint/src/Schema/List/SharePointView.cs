/*
 * Adapts one list view from the extended list schema to IView. Each of the view's fields is
 * wrapped as a SharePointListField bound to the same location and data source. ViewType is always
 * "Display", and ViewScope translates the view's scope through CamlBuilder's ViewScopes table.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.Logging;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.SharePoint.LocationInfo;
using CamlBuilder = Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.List
{
	internal class SharePointView : IView
	{
		private readonly ViewInformationExtended _view;
		private readonly SharePointLocationInformation _sharePointLocationInformation;
		private readonly SharePointDataSource _sharePointDataSource;

		public SharePointView(ViewInformationExtended view, SharePointLocationInformation sharePointLocationInformation,
			SharePointDataSource sharePointDataSource)
		{
			_view = view;
			_sharePointLocationInformation = sharePointLocationInformation;
			_sharePointDataSource = sharePointDataSource;
		}

		public string Title => _view.Title;
		public string InternalName { get; }
		public IDictionary<string, object> Properties { get; set; }
		public object Id => _view.Id;

		/// <summary>
		/// Filled on first access to Fields and then reused, so later reads return the same
		/// wrappers and keep each wrapper's lazily parsed auto-complete settings.
		/// </summary>
		private List<SharePointListField> _fields;

		public IReadOnlyList<Abstraction.ISharePointField> Fields => _fields ??
		                                                             (_fields = _view.Fields.Select(f =>
			                                                             new SharePointListField(f,
				                                                             _sharePointLocationInformation,
				                                                             _sharePointDataSource)).ToList());

		public string ViewType => "Display";

		public bool IsDefaultView => _view.DefaultView;

		/// <summary>
		/// A scope not found in the table gives an empty string instead of an indexer exception.
		/// </summary>
		public string ViewScope =>
			CamlBuilder.ViewScopes.List.ContainsKey(_view.Scope) ? CamlBuilder.ViewScopes.List[_view.Scope] : string.Empty;

		public int RowLimit => _view.RowLimit;

		/// <summary>
		/// The explicit IView member returns the same list, relying on IReadOnlyList&lt;T&gt; being
		/// covariant.
		/// </summary>
		IReadOnlyList<IField> IView.Fields => Fields;
	}
}
