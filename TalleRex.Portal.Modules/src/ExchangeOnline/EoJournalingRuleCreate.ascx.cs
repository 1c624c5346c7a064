/*
 * Code-behind for the form that creates a journaling rule contact. The create button checks
 * validation, builds an ExchangeOnlineJournalingRuleContact from the entered name alone, sends it
 * with PanelRequest.ItemID, and redirects to the listing URL when the call returns. Errors are
 * shown in messageBox. Cancel goes straight back to the listing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using TalleRex.Portal.ExchangeOnline.UserControls.ModuleBases;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;

namespace TalleRex.Portal.ExchangeOnline
{
    public class EoJournalingRuleCreate : EoJournalingRulesModuleBase
    {
		protected EnableAsyncTasksSupport asyncTasks;
		protected Image Image1;
		protected Localize locTitle;
		protected SimpleMessageBox messageBox;
		protected UpdatePanel RuleUpdatePanel;
		protected Localize locName;
		protected TextBox txtName;
		protected RequiredFieldValidator valReqName;
		protected SimpleButton btnCreate;
		protected SimpleButton btnCancel;

		protected void btnCreate_Click(object sender, EventArgs e)
		{
			// Validation includes valReqName, so an empty name never reaches the service.
			if (!Page.IsValid)
				return;

			try
			{
				var ruleContact = new ExchangeOnlineJournalingRuleContact
				{
					Name = txtName.Text
				};

				// The success message and the redirect run only if this call does not throw.
				ES.Services.ExchangeOnline.CreateJournalingRuleContact(PanelRequest.ItemID, ruleContact);

				messageBox.ShowSuccessMessage("EO_JOURNALING_RULE_CREATE");
				Response.Redirect(_urlHelper.GetListingUrl());
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EO_JOURNALING_RULE_CREATE", ex);
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			// Cancel leaves without saving anything from the form.
			Response.Redirect(_urlHelper.GetListingUrl());
		}
    }
}
