/*
 * Code-behind for the current organization's transport rules list. It deletes a rule from a grid
 * row command, opens the rule editor, shows the rule count and moves one selected rule up or down.
 * Results are reported with resource keys held in constants. The move path reads the selected rule
 * ids from the posted form rather than from the grid.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineTransportRules : TalleRexModuleBase
	{
		/// <summary>
		/// Resource keys for messages; MoveMessageName serves both as the too-many-selected warning
		/// and as the move result text.
		/// </summary>
		private const string RemoveMessageName = "EXCHANGE_ONLINE_REMOVE_TRANSPORT_RULE";
		private const string SelectMessageName = "EXCHANGE_ONLINE_SELECT_TRANSPORT_RULE";
		private const string MoveMessageName = "EXCHANGE_ONLINE_MOVE_TRANSPORT_RULE";

		/// <summary>
		/// Form field names the selection checkboxes post under; both are read together when
		/// collecting the selected ids.
		/// </summary>
		private const string SelectCheckboxName = "cbSelectedTransportRuleIds";
		private const string SelectCheckboxNameOther = "CheckboxesCheckedOther";

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		protected void transportRulesDataTable_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (e.CommandName == "DeleteItem")
			{
				// A command argument that does not parse as a Guid falls back to Guid.Empty, and
				// that value is still sent to the service as a string.
				var transportRuleId = Utils.ParseGuid(e.CommandArgument.ToString(), Guid.Empty);
				try
				{
					// A false return is shown as an error under the same key as success, so the
					// two differ only by message type.
					if (ES.Services.ExchangeOnline.RemoveTransportRule(PanelRequest.ItemID, transportRuleId.ToString()))
					{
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
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_transport_rules_edit",
				"SpaceID=" + PanelSecurity.PackageId.ToString()));
		}

		protected void btnAddTransportRule_OnLoad(object sender, EventArgs e)
		{
			// The count is the length of the full rule list fetched with the flag set to true,
			// costing one service call each time the button loads.
			lblTotal.Text = ES.Services.ExchangeOnline.GetTransportRules(PanelRequest.ItemID, true).Length.ToString();
		}

		protected void btnMoveUpTransportRule_Click(object sender, EventArgs e)
		{
			MoveTransportRule(false);
		}

		protected void btnMoveDownTransportRule_Click(object sender, EventArgs e)
		{
			MoveTransportRule(true);
		}

		/// <summary>
		/// Requires exactly one selected rule: none gives the select warning, two or more give the
		/// move warning, and neither case calls the service.
		/// </summary>
		private void MoveTransportRule(bool moveDown)
		{
			var selectedTransportRuleIds = Utils.GetCheckboxValuesFromRequestCollection<string>(this.Request.Form, SelectCheckboxName, SelectCheckboxNameOther);
			if (selectedTransportRuleIds.Count == 0)
			{
				ShowWarningMessage(SelectMessageName);
				return;
			}

			if (selectedTransportRuleIds.Count > 1)
			{
				ShowWarningMessage(MoveMessageName);
				return;
			}

			if (ES.Services.ExchangeOnline.MoveTransportRule(PanelRequest.ItemID, selectedTransportRuleIds.First(), moveDown))
			{
				//rebind grid
				ShowSuccessMessage(MoveMessageName);
				// Rebinding only after a successful move lets the grid show the new order; a
				// failed move leaves the grid unchanged.
				transportRulesDataTable.DataBind();
			}
			else
			{
				ShowErrorMessage(MoveMessageName);
			}
		}
	}
}
