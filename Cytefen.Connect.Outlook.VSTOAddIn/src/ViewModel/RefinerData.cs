/*
 * Bindable refiner entry implementing IRefinerData: a type, its text with a count, a checked flag,
 * a refiner name and a read-only list of IRefinerEntry items, each signalled when it changes.
 */
using System.Collections.Generic;
using Cytefen.Connect.WpfControls.RefinerOptions;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class RefinerData : BaseViewModel, IRefinerData
	{
		private string _type;
		private string _typeWithCount;
		private bool _isChecked;
		private IReadOnlyList<IRefinerEntry> _refiners;
		private string _refinerName;

		public string Type
		{
			get => this._type;
			set
			{
				if(object.Equals(this._type, value))
					return;
				this._type = value;
				this.SignalPropertyChanged(nameof (Type));
			}
		}

		/// <summary>
		/// Not derived from Type; changing Type leaves this text as it was, so callers set both.
		/// </summary>
		public string TypeWithCount
		{
			get => this._typeWithCount;
			set
			{
				if(object.Equals(this._typeWithCount, value))
					return;
				this._typeWithCount = value;
				this.SignalPropertyChanged(nameof (TypeWithCount));
			}
		}

		public bool IsChecked
		{
			get => this._isChecked;
			set
			{
				if(object.Equals(this._isChecked, value))
					return;
				this._isChecked = value;
				this.SignalPropertyChanged(nameof (IsChecked));
			}
		}

		public IReadOnlyList<IRefinerEntry> Refiners
		{
			get => this._refiners;
			set
			{
				// Lists such as List<T> or arrays compare by reference, so a new list with the
				// same entries still signals, while the same instance returns early.
				if(object.Equals(this._refiners, value))
					return;
				this._refiners = value;
				this.SignalPropertyChanged(nameof (Refiners));
			}
		}

		public string RefinerName
		{
			get => this._refinerName;
			set
			{
				if(object.Equals(this._refinerName, value))
					return;
				this._refinerName = value;
				this.SignalPropertyChanged(nameof (RefinerName));
			}
		}
	}
}
