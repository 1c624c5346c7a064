/*
 * Lets a user turn Exchange journaling on for an account and pick the journaling mailbox rule and
 * its scope. IsJournalingAllowed, BindJournaling and the full SaveJournaling overload first check
 * the "Exchange2013.JournalingRulesUsers" quota against the package context and stop when it
 * fails. BindJournaling loads the rules and the account's current setting on the first load.
 * SaveJournaling sends the choice back and maps the result codes to messages.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class JournalingSelect : TalleRexControlBase
	{
		private PackageContext _cntx;

		/// <summary>
		/// Loaded once per control instance and reused by every quota check.
		/// </summary>
		private PackageContext Cntx
		{
			get { return _cntx ?? (_cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId)); }
		}

		/// <summary>
		/// False without the quota. With HideIfNoJournaling set, it also needs at least one
		/// journaling mailbox to exist.
		/// </summary>
		public bool IsJournalingAllowed
		{
			get
			{
				if (!Utils.CheckQouta("Exchange2013.JournalingRulesUsers", Cntx))
				{
					return false;
				}

				if (HideIfNoJournaling)
				{
					return ES.Services.ExchangeServer.GetAccounts(PanelRequest.ItemID, ExchangeAccountType.JournalingMailbox).Any();
				}

				return true;
			}
		}

		public bool HideIfNoJournaling { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			if (HideIfNoJournaling)
			{
				Visible = IsJournalingAllowed;
			}

			if (!IsPostBack)
			{
				BindJournaling();
			}

			// Runs on every request so that the rule row follows the checkbox after postbacks.
			ToggleControls();
		}

		public void BindJournaling()
		{

			if (!Utils.CheckQouta("Exchange2013.JournalingRulesUsers", Cntx))
			{
				return;
			}
			ddlJournalingRules.DataSource = ES.Services.ExchangeServer.GetAccounts(PanelRequest.ItemID, ExchangeAccountType.JournalingMailbox);
			ddlJournalingRules.DataBind();

			int ruleId = ES.Services.ExchangeServer.GetExchangeAccountJournalingRuleId(PanelRequest.ItemID, PanelRequest.AccountID);

			// A rule id of -1 or less means no rule is assigned, so the checkbox is cleared.
			if (ruleId > -1)
			{
				chkEnableJournaling.Checked = true;
				ddlJournalingRules.SelectedValue = ruleId.ToString();
			}
			else
			{
				chkEnableJournaling.Checked = false;
			}

			var item = ES.Services.ExchangeServer.GetExchangeAccountJournalingRule(PanelRequest.ItemID, PanelRequest.AccountID);

			if (item != null)
			{
				ddlJournalingScope.SelectedValue = item.Scope.ToString();
			}
		}

		public void ToggleControls()
		{
			rowJournaling.Visible = chkEnableJournaling.Checked;
		}

		public int SaveJournaling(SimpleMessageBox messageBox)
		{
			return SaveJournaling(PanelRequest.AccountID, messageBox);
		}

		/// <summary>
		/// Returns 0 when the quota check fails and -2616 when enabling with no rules listed. When
		/// unchecked, it sends rule -1 with scope NotSet, and unparsable selections fall back to
		/// those same values. A result of -1 shows a named error, and lower values show a result
		/// message.
		/// </summary>
		public int SaveJournaling(int accountId, SimpleMessageBox messageBox = null)
		{
			if (!Utils.CheckQouta("Exchange2013.JournalingRulesUsers", Cntx))
			{
				return 0;
			}

			if (ddlJournalingRules.Items.Count == 0 && chkEnableJournaling.Checked)
			{
				if (messageBox != null) messageBox.ShowResultMessage(-2616);
				return -2616;
			}
			int intRuleId = -1;
			JournalingRuleScope scope = JournalingRuleScope.NotSet;
			if (chkEnableJournaling.Checked)
			{
				if (!int.TryParse(ddlJournalingRules.SelectedValue, out intRuleId))
					intRuleId = -1;

				if (!Enum.TryParse(ddlJournalingScope.SelectedValue, out scope))
					scope = JournalingRuleScope.NotSet;
			}


			var res = ES.Services.ExchangeServer.SetExchangeAccountJournalingRuleId(PanelRequest.ItemID, accountId, intRuleId, scope);

			if (messageBox != null)
			{
				if (res == -1)
					messageBox.ShowErrorMessage("EXCHANGE_UPDATE_MAILBOX_JOURNALING");

				if (res < -1)
					messageBox.ShowResultMessage(res);
			}

			return res;
		}
	}
}
