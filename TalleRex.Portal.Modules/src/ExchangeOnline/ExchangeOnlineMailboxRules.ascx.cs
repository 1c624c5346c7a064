/*
 * Code-behind for a mailbox rules list that opens the add-rule editor, handles the grid's row
 * commands and fills the rule-count labels. Each row command carries a serialized argument.
 * ExchangeOnlineMailboxRuleUIHelper turns it back into a rule id and a global-rule flag, which go
 * to the ExchangeOnline service. Service failures are caught and shown through the message box or
 * the base class's message helpers instead of being rethrown.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineMailboxRules : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			
		}

		protected void btnAddMailboxRule_Click(object sender, EventArgs e)
		{
			// The editor is reached by control key add_exchangeonlinemailboxrule, carrying the
			// current ItemID and SpaceID so it opens in the same organization and space.
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "add_exchangeonlinemailboxrule",
				"SpaceID=" + PanelSecurity.PackageId.ToString()));
		}

		protected void gvMailboxRule_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// Command names are matched exactly; any other command name falls through all branches
			// and produces no message.
			if(e.CommandName == "DeleteItem")
			{
				var commandArgument = ExchangeOnlineMailboxRuleUIHelper.DeserializeMailboxRuleTableRowCommandArgument(e.CommandArgument.ToString());
				try
				{
					var result = ES.Services.ExchangeOnline.DeleteExchangeOnlineMailboxRule(commandArgument.MailboxRuleId);
					// A negative return is treated as an error code and shown by the message box,
					// while zero or any positive value counts as success.
					if (result < 0)
					{
						messageBox.ShowResultMessage(result);
					}
					else
					{
						ShowSuccessMessage("REQUEST_COMPLETED_SUCCESFULLY");
					}
				}
				catch (Exception ex)
				{
					ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
				}
			}
			else if(e.CommandName == "ApplyToAll")
			{
				var commandArgument = ExchangeOnlineMailboxRuleUIHelper.DeserializeMailboxRuleTableRowCommandArgument(e.CommandArgument.ToString());
				try
				{
					// Unlike delete, apply-to-all and remove-from-all also send the organization
					// item id and the global-rule flag, and they report success whenever the call
					// does not throw.
					ES.Services.ExchangeOnline.ExchangeOnlineMailboxRuleApplyToAll(commandArgument.MailboxRuleId, PanelRequest.ItemID, commandArgument.IsExchangeGlobalRule);

					ShowSuccessMessage("TASK_ADDED_SUCCESFULLY");
				}
				catch (System.Exception ex)
				{
					ShowErrorMessage("EXCHANGE_ADD_TASK", ex);
				}
			}
			else if(e.CommandName == "RemoveFromAll")
			{
				var commandArgument = ExchangeOnlineMailboxRuleUIHelper.DeserializeMailboxRuleTableRowCommandArgument(e.CommandArgument.ToString());
				try
				{
					ES.Services.ExchangeOnline.ExchangeOnlineMailboxRuleRemoveFromAll(commandArgument.MailboxRuleId, PanelRequest.ItemID, commandArgument.IsExchangeGlobalRule);
					ShowSuccessMessage("TASK_ADDED_SUCCESFULLY");
				}
				catch (System.Exception ex)
				{
					ShowErrorMessage("EXCHANGE_ADD_TASK", ex);
				}
			}
		}

		protected void AddButton_Load(object sender, EventArgs e)
		{
			var mailboxesCount = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxOrgRulesCount(PanelRequest.ItemID, false);
			lblTotal.Text = mailboxesCount.ToString();

			var globalMailboxesCount = ES.Services.ExchangeServer.GetExchangeMailboxGlobalRulesCount();
			lblGlobalTotal.Text = globalMailboxesCount.ToString();
			// The global section is hidden when the global count is zero or less.
			globalRulesCountSection.Visible = (globalMailboxesCount > 0);
		}
	}
}
