/*
 * Provides a bottom navigation bar that turns button clicks from its markup into public events for
 * a host to subscribe to, and exposes three view-model slots for binding. Each click handler
 * passes its routed event args to a protected raise method, which invokes the matching event only
 * when it has subscribers. The view models are stored as WPF dependency properties, so they are
 * null until a host sets or binds them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using Cytefen.Connect.Outlook.VSTOAddIn.ViewModel;
using Cytefen.Connect.WpfControls.ImageButton;
using Cytefen.Connect.WpfControls.Notification;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
	/// <summary>
	/// Interaction logic for BottomBar.xaml
	/// </summary>
	public partial class BottomBar : UserControl
	{
		#region DependencyProperties
		[NotNull]
		public static readonly DependencyProperty SyncErrorNotificationViewModelProperty = DependencyProperty
			.Register("SyncErrorNotificationViewModel", typeof(SyncErrorNotificationViewModel),
				typeof(BottomBar),
				new PropertyMetadata(null));
		
		[NotNull]
		public static readonly DependencyProperty SettingsToolTipViewModelProperty = DependencyProperty
			.Register("SettingsToolTipViewModel", typeof(SettingsToolTipViewModel),
				typeof(BottomBar),
				new PropertyMetadata(null));

		/// <summary>
		/// The log slot is registered with the same value type as the sync error slot, so it holds
		/// a SyncErrorNotificationViewModel instance.
		/// </summary>
		[NotNull]
		public static readonly DependencyProperty LogNotificationViewModelProperty = DependencyProperty
			.Register("LogNotificationViewModel", typeof(SyncErrorNotificationViewModel),
				typeof(BottomBar),
				new PropertyMetadata(null));
		#endregion

		#region CLR Accessors
		[NotNull]
		public SyncErrorNotificationViewModel SyncErrorNotificationViewModel
		{
			// Casts whatever GetValue returns; with the null default metadata this yields null
			// until a value is assigned.
			get { return (SyncErrorNotificationViewModel)GetValue(SyncErrorNotificationViewModelProperty); }
			set { SetValue(SyncErrorNotificationViewModelProperty, value); }
		}

		[NotNull]
		public SettingsToolTipViewModel SettingsToolTipViewModel
		{
			get { return (SettingsToolTipViewModel)GetValue(SettingsToolTipViewModelProperty); }
			set { SetValue(SettingsToolTipViewModelProperty, value); }
		}

		[NotNull]
		public SyncErrorNotificationViewModel LogNotificationViewModel
		{
			get { return (SyncErrorNotificationViewModel)GetValue(LogNotificationViewModelProperty); }
			set { SetValue(LogNotificationViewModelProperty, value); }
		}
		#endregion

		public BottomBar()
		{
			InitializeComponent();
		}

		#region Events

		/// <summary>
		/// Each event is raised with this control as sender and the click's RoutedEventArgs passed
		/// through as the EventArgs.
		/// </summary>
		public event EventHandler ShowHomeScreenEvent;
		public event EventHandler LoadUnloggedEmailEvent;
		public event EventHandler LoadSettingsEvent;
		public event EventHandler LoadHistoryEvent;
		public event EventHandler LoadContactsEvent;
		#endregion

		private void btnBottomBarNotification_Click(object sender, RoutedEventArgs e)
		{
			LoadUnloggedEmail(e);
		}

		private void BtnHome_Click(object sender, RoutedEventArgs e)
		{
			ShowHomeScreen(e);
		}

		/// <summary>
		/// The null-conditional invoke makes a click with no subscribers do nothing; being virtual,
		/// a subclass can override this to change or extend how the event is raised.
		/// </summary>
		protected virtual void ShowHomeScreen(EventArgs e)
		{
			ShowHomeScreenEvent?.Invoke(this, e);
		}

		protected virtual void LoadUnloggedEmail(EventArgs e)
		{
			LoadUnloggedEmailEvent?.Invoke(this, e);
		}

		private void BtnSettings_Click(object sender, RoutedEventArgs e)
		{
			LoadSettings(e);
		}

		protected virtual void LoadSettings(EventArgs e)
		{
			LoadSettingsEvent?.Invoke(this, e);
		}

		private void BtnBottomBarHistory_Click(object sender, RoutedEventArgs e)
		{
			LoadHistory(e);
		}

		private void BtnBottomBarContact_Click(object sender, RoutedEventArgs e)
		{
			LoadContacts(e);
		}

		/// <summary>
		/// Unlike the other raise methods, this one and LoadContacts are not virtual, so a subclass
		/// cannot override them.
		/// </summary>
		protected void LoadHistory(EventArgs e)
		{
			LoadHistoryEvent?.Invoke(this, e);
		}

		protected void LoadContacts(EventArgs e)
		{
			LoadContactsEvent?.Invoke(this, e);
		}
	}
}
