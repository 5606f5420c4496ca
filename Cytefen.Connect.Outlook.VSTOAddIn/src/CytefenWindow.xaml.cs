/*
 * Hosts the terms modal in a form and reacts to its close and accept events. On acceptance it asks
 * the license controller to record acceptance for the current user. Only on a true result does it
 * mark the context, launch the add-in, reload settings, and then start an update check.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Connect.Controllers;
using Cytefen.Connect.Context;
using Cytefen.Connect.Outlook.VSTOAddIn.Controller;
using Cytefen.Connect.ViewModel.Model;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
	public partial class CytefenWindow
	{
		public CytefenWindow(string language)
		{
			// An unrecognized language name makes the CultureInfo constructor throw, so the window
			// is never built.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(language);
			InitializeComponent();

			cytefenModal1.CloseEvent += CytefenModal1_CloseEvent;
			cytefenModal1.AcceptedEvent += CytefenModal1_TermsAcceptedEvent;
		}

		private void CytefenModal1_CloseEvent(object sender, EventArgs e)
		{
			Close();
			this.Hide();
		}

		private async void CytefenModal1_TermsAcceptedEvent(object sender, EventArgs e)
		{
			AcceptTermsRequest acceptTermsRequest = new AcceptTermsRequest { Id = CytefenConnectContext.Instance.UserId };

			try
			{
				bool accepted = await LicenseController.Instance.AcceptTermsAsync(acceptTermsRequest);

				if (accepted)
				{
					CytefenConnectContext.Instance.IsTermsAccepted = true;

					// ConfigureAwait(true) resumes on the captured context, so the settings load
					// and update check start on the UI thread.
					await Globals.ThisAddIn.LaunchAddIn(e).ConfigureAwait(true);

					await OverweightSettingsLoader.LoadSettingsAsync(false).ConfigureAwait(true);
#pragma warning disable 4014
					// The update check is started without awaiting, so any exception stored in its
					// task is not caught by the surrounding try.
					MagicSettingsAndSuchHandlerOutlookEdition.CheckUpdateAsync();
#pragma warning restore 4014
				}
			}
			catch
			{
			} // Just eat it
		}
	}
}
