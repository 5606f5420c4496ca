/*
 * Bindable entry in a conversation list that pairs an email status container with attachment
 * holder visibilities and a selection state; Selected drives the background and border brushes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Cytefen.Connect.WpfControls.Common;
using Cytefen.Connect.WpfControls.EditMetadata.Objects;
using Cytefen.Connect.ViewModel;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
	public class ConversationItem : BaseViewModel, IConversationItem
	{
		private bool _selected;
		private SolidColorBrush _backgroundColor;
		private SolidColorBrush _borderColor;

		public IEmailStatusDataContainer EmailDataContainer { get; set; }

		/// <summary>
		/// These visibilities and EmailDataContainer are auto-properties, so changing them raises
		/// no notification.
		/// </summary>
		public Visibility TopAttachmentHolderVisibility { get; set; }

		public Visibility BottomAttachmentHolderVisibility { get; set; }

		public bool Selected
		{
			get => this._selected;
			set
			{
				if(object.Equals(this._selected, value))
					return;
				this._selected = value;
				// Selected itself is not signalled; listeners see a change only through
				// BackgroundColor and BorderColor. Selected gives a grey 237,237,237 background
				// with a white border, unselected the reverse. Each toggle builds new brushes,
				// which compare by reference, so both colours signal.
				this.BackgroundColor = this._selected
					? new SolidColorBrush(Color.FromRgb(237, 237, 237))
					: new SolidColorBrush(Colors.White);
				this.BorderColor = this._selected
					? new SolidColorBrush(Colors.White)
					: new SolidColorBrush(Color.FromRgb(237, 237, 237));
			}
		}

		public SolidColorBrush BackgroundColor
		{
			// While unset, the getter returns a new white brush on each call, matching the
			// unselected look.
			get => this._backgroundColor ?? new SolidColorBrush(Colors.White);
			set
			{
				if(object.Equals(this._backgroundColor, value))
					return;
				this._backgroundColor = value;
				this.SignalPropertyChanged(nameof (BackgroundColor));
			}
		}

		public SolidColorBrush BorderColor
		{
			get => this._borderColor ??
			       new SolidColorBrush(Color.FromRgb(237, 237, 237));
			set
			{
				if(object.Equals(this._borderColor, value))
					return;
				this._borderColor = value;
				this.SignalPropertyChanged(nameof (BorderColor));
			}
		}
   }
}
