/*
 * Creates a contact in the organization's Exchange Online. When the page validates, the click
 * handler sends the display name and email to the service and redirects to the contact listing;
 * any exception shows an error instead.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class EoContactCreate : EoContactsModuleBase
	{
		protected void btnCreate_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
                var contact = new ExchangeOnlineCreateContact
				                         	{
				                         		Name = txtDisplayName.Text,
				                         		Email = txtEmail.Text,
				                         	};

				ES.Services.ExchangeOnline.CreateContact(PanelRequest.ItemID, contact);
				Response.Redirect(_urlHelper.GetListingUrl());
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_CREATE_CONTACT", ex);
			}
		}
	}
}
