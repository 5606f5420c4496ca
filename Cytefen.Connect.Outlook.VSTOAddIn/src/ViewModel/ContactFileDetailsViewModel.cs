/*
 * Wraps one bindable collection of ContactFileDetails results.
 */
using System;
using System.Collections.ObjectModel;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class ContactFileDetailsViewModel : BaseViewModel
	{
		private ObservableCollection<ContactFileDetails> _contactFileResults;

		public ObservableCollection<ContactFileDetails> ContactFileResults
		{
			get => this._contactFileResults;
			set
			{
				// ObservableCollection compares by reference, so only a different instance
				// signals; item changes raise the collection's own events.
				if(object.Equals(this._contactFileResults, value))
					return;
				this._contactFileResults = value;
				this.SignalPropertyChanged(nameof (ContactFileResults));
			}
		}
   }
}
