/*
 * Code-behind for a contact's mail flow page. It reads the contact, only for its header name, and
 * then the contact's mail flow settings, handing both to an EoMailFlow control. Save checks the
 * page validators and the control's own Validate, copies the control's three values into a new
 * ExchangeOnlineContactMailFlow, and writes it back for the same PanelRequest.ItemID and
 * PanelRequest.Name. Errors are shown in messageBox and make Save return false.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;

namespace TalleRex.Portal.ExchangeOnline
{
	public class EoContactMailFlow : EoContactsModuleBase 
    {
		protected EnableAsyncTasksSupport asyncTasks;
		protected Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected EoContactsTabs tabs;
		protected SimpleMessageBox messageBox;
		protected EoMailFlow eoMailFlow;
		protected ItemButtonPanel buttonPanel;
		protected ValidationSummary ValidationSummary1;

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// Loads only on the first request, so values posted back from the EoMailFlow control
			// are not overwritten.
			if (!IsPostBack)
				BindSettings();
		}

        private void BindSettings()
        {
			try
			{
				// This is a separate call from the mail flow fetch. If it throws, the catch is
				// reached and the mail flow settings are never loaded.
				var contact = ES.Services.ExchangeOnline.GetContact(PanelRequest.ItemID, PanelRequest.Name);
				litDisplayName.Text = HttpUtility.HtmlEncode(contact.DisplayName);

				var contactMailFlow = ES.Services.ExchangeOnline.GetContactMailFlow(PanelRequest.ItemID, PanelRequest.Name);
				eoMailFlow.RequireSenderAuthenticationEnabled = contactMailFlow.RequireSenderAuthenticationEnabled;
				eoMailFlow.AcceptAccounts = contactMailFlow.AcceptAccounts;
				eoMailFlow.RejectAccounts = contactMailFlow.RejectAccounts;
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_GET_CONTACT_MAILFLOW", ex);
			}
		}

        protected override bool Save()
        {
            // Uses short-circuit evaluation: when page validation already failed,
            // eoMailFlow.Validate is not called at all.
            if (!Page.IsValid || !eoMailFlow.Validate())
				return false;

            try 
            {
				// ToList builds new lists from whatever sequences the control exposes for the
				// accept and reject accounts.
				var emailFlow = new ExchangeOnlineContactMailFlow
				{
					RequireSenderAuthenticationEnabled = eoMailFlow.RequireSenderAuthenticationEnabled,
					AcceptAccounts = eoMailFlow.AcceptAccounts.ToList(),
					RejectAccounts = eoMailFlow.RejectAccounts.ToList()
				};
				// The success message and the true result are reached only if this call returns
				// without throwing.
				ES.Services.ExchangeOnline.SetContactMailFlow(PanelRequest.ItemID, PanelRequest.Name, emailFlow);

                messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_CONTACT_MAILFLOW");
            } 
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATE_CONTACT_MAILFLOW", ex);
				return false;
            }
			return true;
        }
    }
}
