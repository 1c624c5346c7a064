/*
 * Lists an organization's Exchange transport rules with their quota, deletes rules from grid row
 * commands and moves a single checked rule up or down. BindStats loads the quota and stores
 * QuotaReached in view state. The Add button's Load handler reads that flag to enable or disable
 * itself. Stats are loaded on the first request and again after a successful delete.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Portal.ExchangeServer
{
	public class ExchangeTransportRules : TalleRexModuleBase
	{
		private const string RemoveMessageName = "EXCHANGE_REMOVE_TRANSPORT_RULE";
		private const string SelectMessageName = "EXCHANGE_SELECT_TRANSPORT_RULE";
		private const string MoveMessageName = "EXCHANGE_MOVE_TRANSPORT_RULE";
		private const string SelectCheckboxName = "cbSelectedTransportRuleIds";
		private const string SelectCheckboxNameOther = "CheckboxesCheckedOther";

		protected EnableAsyncTasksSupport asyncTasks;
		protected HtmlGenericControl divContent;
		protected SimpleMessageBox messageBox;
		protected CynedexDataTable transportRulesDataTable;
		protected Localize locTotal;
		protected QuotaViewer rulesQuota;
		
		/// <summary>
		/// The flag is kept in view state so that postbacks, which skip BindStats, still see it; it
		/// is false until BindStats has run.
		/// </summary>
		public bool QuotaReached
		{
			get
			{
				object val = ViewState["QuotaReached"];
				if (val == null)
				{
					return false;
				}
				return (bool)val;
			}
			set { ViewState["QuotaReached"] = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				BindStats();
			}
		}

		protected void transportRulesDataTable_RowCommand(object sender, CommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// The parsed Guid is turned back into a string for the service call; an unparsable
				// argument parses to Guid.Empty.
				var transportRuleId = Utils.ParseGuid(e.CommandArgument.ToString(), Guid.Empty);
				try
				{
					if (ES.Services.ExchangeServer.RemoveTransportRule(PanelRequest.ItemID, transportRuleId.ToString()))
					{
						// The stats are rebound only after a successful removal, so the quota
						// reflects the deleted rule.
						BindStats();
						ShowSuccessMessage(RemoveMessageName);
					}
					else
					{
						ShowErrorMessage(RemoveMessageName);
					}
				}
				catch (Exception ex)
				{
					ShowErrorMessage(RemoveMessageName, ex);
				}
			}
		}

		protected void btnAddTransportRule_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "transport_rules_edit", "SpaceID=" + PanelSecurity.PackageId));
		}

		/// <summary>
		/// The control's own Page_Load runs before the Load of its child controls, so on the first
		/// request BindStats has already set QuotaReached when this handler reads it.
		/// </summary>
		protected void btnAddTransportRule_Load(object sender, EventArgs e)
		{
			((SimpleButton)sender).Enabled = !QuotaReached;
		}

		protected void btnMoveUpTransportRule_Click(object sender, EventArgs e)
		{
			MoveTransportRule(false);
		}

		protected void btnMoveDownTransportRule_Click(object sender, EventArgs e)
		{
			MoveTransportRule(true);
		}

		private void MoveTransportRule(bool moveDown)
		{
			// Selected rule ids come straight from the posted form, collected under the main
			// checkbox name and the second name.
			var selected = Utils.GetCheckboxValuesFromRequestCollection<string>(Request.Form, SelectCheckboxName, SelectCheckboxNameOther);
			if (selected.Count == 0)
			{
				ShowWarningMessage(SelectMessageName);
				return;
			}

			// A move needs exactly one rule, so zero and several selections each give their own
			// warning.
			if (selected.Count > 1)
			{
				ShowWarningMessage(MoveMessageName);
				return;
			}

			// A false moveDown moves the rule up. After a successful move the grid is rebound so
			// the new order appears.
			if (ES.Services.ExchangeServer.MoveTransportRule(PanelRequest.ItemID, selected.First(), moveDown))
			{
				ShowSuccessMessage(MoveMessageName);
				transportRulesDataTable.DataBind();
			}
			else
			{
				ShowErrorMessage(MoveMessageName);
			}
		}
		
		private void BindStats()
		{
			var stats = ES.Services.ExchangeServer.GetOrganizationStatisticsByOrganization(PanelRequest.ItemID);
			rulesQuota.QuotaUsedValue = stats.CreatedTransportRulesCurrentOrganization;
			rulesQuota.QuotaUsedOthersValue = stats.CreatedTransportRules - stats.CreatedTransportRulesCurrentOrganization;
			rulesQuota.QuotaValue = stats.AllocatedTransportRules;
			if (stats.AllocatedTransportRules != -1)
			{
				rulesQuota.QuotaAvailable = stats.AllocatedTransportRules - stats.CreatedTransportRules;    
			}
			// The quota counts as reached only when it is limited: 5 allocated and 5 created gives
			// true, and an allocation of -1 always gives false.
			QuotaReached = stats.AllocatedTransportRules > -1 && stats.CreatedTransportRules >= stats.AllocatedTransportRules;
		}
	}
}
