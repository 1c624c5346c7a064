/*
 * Code-behind for the contacts listing page. The create button redirects to the creation URL from
 * _urlHelper. A row command named "DeleteItem" removes the contact whose email is the command
 * argument. A hidden field is given the general settings URL built with an empty name.
 */
using System;
using System.Web.UI.WebControls;

using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
	public class EoContacts : EoContactsModuleBase
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected SimpleMessageBox messageBox;
		protected CynedexDataTable EoContactsTable;
		protected Localize Localize1;
		protected BootstrapDropDownList FilterColumn;
		protected SimpleButton btnCreateContact;
		protected HiddenField EditUrlValue;
		protected Localize locTotal;
		protected Label lblTotal;

		/// <summary>
		/// Create Contact Btn Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void btnCreateContact_Click(object sender, EventArgs e)
		{
			// Response.Redirect with only a URL ends the current response, so nothing after it
			// runs on this request.
			Response.Redirect(_urlHelper.GetCreatingUrl());
		}

		protected void gvContacts_RowCommand(object sender, CommandEventArgs e)
		{
			// Every other command name is ignored.
			if (e.CommandName == "DeleteItem")
			{
				try
				{
					// get account name
					var accountEmail = e.CommandArgument.ToString();

					// remove contact
					ES.Services.ExchangeOnline.RemoveContact(PanelRequest.ItemID, accountEmail);
				}
				catch (Exception ex)
				{
					// A failed removal is only reported; the exception does not leave the handler.
					messageBox.ShowErrorMessage("EXCHANGE_DELETE_CONTACT", ex);
				}
			}
		}

		/// <summary>
		/// The `as` cast yields null for a sender that is not a HiddenField, so this handler may
		/// only be attached to a HiddenField's Load event.
		/// </summary>
		protected void EditUrlValue_Load(object sender, EventArgs e)
		{
			(sender as HiddenField).Value = _urlHelper.GetGeneralSettingsUrl(string.Empty);
		}
	}
}
