/*
 * Holds header text and its visibility as two independent bindable properties.
 */
using System.Windows;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class ConversationHeaderViewModel : BaseViewModel
	{
		/// <summary>
		/// Starts at Visibility.Visible, the enum's default, so the header shows until set
		/// otherwise; _headerInfo starts null.
		/// </summary>
		private Visibility _headerInfoVisibility;
		private string _headerInfo;

		public Visibility HeaderInfoVisibility
		{
			get => this._headerInfoVisibility;
			set
			{
				if(object.Equals(this._headerInfoVisibility, value))
					return;
				this._headerInfoVisibility = value;
				this.SignalPropertyChanged(nameof (HeaderInfoVisibility));
			}
		}

		public string HeaderInfo
		{
			get => this._headerInfo;
			set
			{
				if(object.Equals(this._headerInfo, value))
					return;
				this._headerInfo = value;
				this.SignalPropertyChanged(nameof (HeaderInfo));
			}
		}
   }
}
