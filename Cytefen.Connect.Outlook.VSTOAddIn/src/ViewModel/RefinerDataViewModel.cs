/*
 * Groups a titled set of refiner items for display: a current collection, a full collection and
 * three show-more or show-less flags, each a bindable property that signals on change.
 */
using System.Collections.ObjectModel;
using Cytefen.Connect.WpfControls.RefinerOptions;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class RefinerDataViewModel : BaseViewModel
	{
		/// <summary>
		/// RefinerData and RefinerDataAll are separate collections; nothing here fills one from the
		/// other, so code that trims or expands the shown set must assign RefinerData itself.
		/// </summary>
		private ObservableCollection<IRefinerData> _refinerData;
		/// <summary>
		/// ShowMore, RefinerShowMore and RefinerShowLess are independent flags; nothing here makes
		/// them exclusive, so RefinerShowMore and RefinerShowLess can both be true.
		/// </summary>
		private bool _showMore;
		private bool _refinerShowMore;
		private bool _refinerShowLess;
		private string _title;
		private ObservableCollection<IRefinerData> _refinerDataAll;

		public ObservableCollection<IRefinerData> RefinerData
		{
			get => this._refinerData;
			set
			{
				// Collections compare by reference, so re-assigning the same instance returns
				// early.
				if(object.Equals(this._refinerData, value))
					return;
				this._refinerData = value;
				this.SignalPropertyChanged(nameof (RefinerData));
			}
		}

		public bool ShowMore
		{
			get => this._showMore;
			set
			{
				if(object.Equals(this._showMore, value))
					return;
				this._showMore = value;
				this.SignalPropertyChanged(nameof (ShowMore));
			}
		}

		public bool RefinerShowMore
		{
			get => this._refinerShowMore;
			set
			{
				if(object.Equals(this._refinerShowMore, value))
					return;
				this._refinerShowMore = value;
				this.SignalPropertyChanged(nameof (RefinerShowMore));
			}
		}

		public bool RefinerShowLess
		{
			get => this._refinerShowLess;
			set
			{
				if(object.Equals(this._refinerShowLess, value))
					return;
				this._refinerShowLess = value;
				this.SignalPropertyChanged(nameof (RefinerShowLess));
			}
		}

		public string Title
		{
			get => this._title;
			set
			{
				if(object.Equals(this._title, value))
					return;
				this._title = value;
				this.SignalPropertyChanged(nameof (Title));
			}
		}

		public ObservableCollection<IRefinerData> RefinerDataAll
		{
			get => this._refinerDataAll;
			set
			{
				if(object.Equals(this._refinerDataAll, value))
					return;
				this._refinerDataAll = value;
				this.SignalPropertyChanged(nameof (RefinerDataAll));
			}
		}
	}
}
