/*
 * Manages the rules attached to one mailbox. The grid lists rules already associated with the
 * account, and the dropdown offers organization rules not yet added from templates. Buttons add,
 * delete, move, enable and disable rules, each calling the server and then rebinding. Creating or
 * editing a rule swaps the grid for the embedded ctrlRule editor through SetEditMode. The editor
 * returns control by raising ResponseRedirect, and its Message event is shown in this page's
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using TalleRex.WebPortal;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
	public partial class ExchangeMailboxRulesTab : TalleRexModuleBase
	{
        /// <summary>
        /// Captures the folder path after the first backslash in a missing-folder error. For
        /// example, the text "Can't find mailbox folder "user\Inbox\Old". Please make sure you
        /// typed the name correctly." yields folder "Inbox\Old".
        /// </summary>
        public const string IncorrectFolderRegexPattern = "Can't find mailbox folder \"[^\\\\]+\\\\(?<folder>.+)\"\\. Please make sure you typed the name correctly\\.";

		#region Page Load
		protected void Page_Load(object sender, EventArgs e)
		{
            // The editor receives the module on every request, postbacks included, because
            // Page_Load runs before its events are handled.
            ctrlRule.Module = this.Module;
            if (!IsPostBack)
			{
				BindRules();
			}
		}

		#endregion
        /// <summary>
        /// In edit mode the grid is hidden, the editor is shown, and adding or creating is blocked
        /// until the editor finishes.
        /// </summary>
        private void SetEditMode(bool editMode)
        {
            divGrid.Visible = !editMode;
            ctrlRule.Visible = editMode;
            ddlRules.Enabled = !editMode;
            btnAdd.Enabled = !editMode;
            btnCreate.Enabled = !editMode;
        }

        /// <summary>
        /// Raised by the editor when it is done; the page returns to the grid and rebinds so
        /// changes appear.
        /// </summary>
        protected void ctrlRule_ResponseRedirect(object sender, EventArgs e)
        {
            SetEditMode(false);
            BindRules();
        }

        protected void ctrlRule_Message(object sender, MessageEventArgs e)
        {
            // Any earlier message is cleared first, so an empty message leaves the box blank.
            messageBox.HideMessage();

            // Warnings go through the module's own helper and successes through messageBox; every
            // other type is shown as an error together with the event's exception.
            if (!String.IsNullOrEmpty(e.Message))
                if (e.Type == MessageBoxType.Warning)
                    ShowWarningMessage(e.Message);
                else if (e.Type == MessageBoxType.Success)
                    messageBox.ShowSuccessMessage(e.Message);
                else
                    this.ShowErrorMessage(e.Message, e.Exception);

        }

		#region Bind data
        private  void BindRules()
        {
            // get global rules
            List<ExchangeMailboxRule> rules = ES.Services.ExchangeServer.GetExchangeMailboxRules(PanelRequest.ItemID).ToList();
            // get associated rules
            ExchangeMailboxRuleInstance[] associatedRules = ES.Services.ExchangeServer.GetExchangeMailboxAssociatedRules(PanelRequest.AccountID);

            // Template rules already associated with the mailbox are dropped from the dropdown so
            // they cannot be offered again; other associated rules stay listed.
            foreach (ExchangeMailboxRuleInstance rule in associatedRules)
            {
                // remove from SELECT list associated rules which were created from templates
                if (rule.IsFromTemplate)
                    rules.Remove(rules.First((o) => o.MailboxRuleID == rule.MailboxRuleID));
            }

            // The grid shows every associated rule, while the dropdown shows only what is left of
            // the global list.
            gvRules.DataSource = associatedRules;
            gvRules.DataBind();

            // ddlRules
            ddlRules.DataSource = rules;
            ddlRules.DataBind();

            lblTotal.Text = associatedRules.Length.ToString();

            // account
            ExchangeAccount account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
            this.MailboxTitle.Account = account;

            // Delete needs at least one rule, and moving needs at least two.
            btnDelete.Enabled = associatedRules.Length != 0;
            btnMoveUp.Enabled = btnMoveDown.Enabled = (associatedRules.Length > 1);

            // All four buttons share one client-side click script, taken from the localized
            // resource key.
            btnAdd.OnClientClick = btnMoveUp.OnClientClick = btnMoveDown.OnClientClick = btnDelete.OnClientClick = GetLocalizedString("button.ClientClick");
        }

        public string GetRuleType(bool global)
        {
            // Picks the company icon for global rules and the admin icon otherwise.
            return GetThemedImage("Exchange/" + (global ? "company24.png" : "admin_16.png"));
        }
		#endregion

		#region Mailbox rules commands

		protected void btnAdd_Click(object sender, EventArgs e)
		{
			// The required validator on the dropdown must pass before SelectedValue is parsed as a
			// rule ID.
			if (!Page.IsValid)
				return;
			btnDelete.Enabled = true;
            try
            {
                // Associates exactly one rule, the selected one, with this mailbox.
                int result = ES.Services.ExchangeServer.AssociateExchangeMailboxRules(
                    PanelRequest.AccountID, new int[] { int.Parse(ddlRules.SelectedValue) });

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }
                messageBox.ShowSuccessMessage("EXCHANGE_RULE_ADDED");

                BindRules();
            }
            catch (Exception ex)
            {
                // The whole exception text is searched, inner exceptions included. A
                // missing-folder error becomes a warning naming the folder; anything else is a
                // generic save error.
                if (Regex.IsMatch(ex.ToString(), IncorrectFolderRegexPattern))
                    messageBox.ShowWarningMessage("EXCHANGE_MAILBOX_HAS_NO_FOLDER", Regex.Match(ex.ToString(), IncorrectFolderRegexPattern).Groups["folder"].Value);
                else
                    messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
		}

		#endregion

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            // A null identity starts the editor on a new rule, whereas EditRule passes the
            // identity of the clicked row.
            ctrlRule.SetIdentity(null);
            SetEditMode(true);
        }


        public string GetMailboxRuleDisplayUrl(string identity)
        {
            // Builds the mailbox_rules URL with the account, package, item, a fixed Mailbox
            // context and the given rule identity.
            return EditUrl("AccountID", PanelRequest.AccountID.ToString(),
                "mailbox_rules",
                "SpaceID=" + PanelSecurity.PackageId.ToString(),
                "ItemID=" + PanelRequest.ItemID.ToString(),
                "Context=" + "Mailbox",
                "Identity=" + identity
                );
        }

        protected void btnMoveUp_Click(object sender, EventArgs e)
        {
            List<string> SelectedIdentities = GetSelectedIdentities();

            // Moving needs exactly one selected rule. Zero or several selections give a warning
            // and make no server call.
            if (SelectedIdentities.Count == 0)
            {
                messageBox.ShowWarningMessage("DIST_LIST_SELECT_TO_MOVE");
                return;
            }

            if (SelectedIdentities.Count > 1)
            {
                messageBox.ShowWarningMessage("EXCHANGE_MOVE_RULE_COUNT");
                return;
            }

            try
            {
                // true moves the rule up; btnMoveDown passes false.
                int result = ES.Services.ExchangeServer.MoveExchangeMailboxRule(
                    PanelRequest.AccountID, SelectedIdentities.First(), true);

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                messageBox.ShowSuccessMessage("EXCHANGE_RULE_MOVED");

                BindRules();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
        }

        protected void btnMoveDown_Click(object sender, EventArgs e)
        {
            List<string> SelectedIdentities = GetSelectedIdentities();

            if (SelectedIdentities.Count == 0)
            {
                messageBox.ShowWarningMessage("DIST_LIST_SELECT_TO_MOVE");
                return;
            }

            if (SelectedIdentities.Count > 1)
            {
                messageBox.ShowWarningMessage("EXCHANGE_MOVE_RULE_COUNT");
                return;
            }
            try
            {
                int result = ES.Services.ExchangeServer.MoveExchangeMailboxRule(
                    PanelRequest.AccountID, SelectedIdentities.First(), false);

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                messageBox.ShowSuccessMessage("EXCHANGE_RULE_MOVED");

                BindRules();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            List<string> SelectedIdentities = GetSelectedIdentities();

            if (SelectedIdentities.Count == 0)
            {
                messageBox.ShowWarningMessage("DIST_LIST_SELECT_TO_DELETE");
                return;
            }

            try
            {
                // All selected rules are detached in a single call.
                int result = ES.Services.ExchangeServer.DissociateExchangeMailboxRules(
                    PanelRequest.AccountID, SelectedIdentities.ToArray());

                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                messageBox.ShowSuccessMessage("EXCHANGE_RULE_REMOVED");

                BindRules();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
        }

        protected void btnEnable_Click(object sender, EventArgs e)
        {
            List<string> SelectedIdentities = GetSelectedIdentities();

            if (SelectedIdentities.Count == 0)
            {
                messageBox.ShowWarningMessage("EXCHANGE_ENABLE_RULE_COUNT");
                return;
            }

            try
            {
                // Rules are enabled one call at a time. The first false result stops the loop and
                // returns without rebinding, so rules handled before it stay enabled.
                foreach (string identity in SelectedIdentities)
                {
                    if (!ES.Services.ExchangeServer.EnableMailboxRule(PanelRequest.AccountID, identity))
                    {
                        messageBox.ShowErrorMessage("EXCHANGE_RULE_ENABLED");
                        return;
                    }
                }
                messageBox.ShowSuccessMessage("EXCHANGE_RULE_ENABLED");

                BindRules();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
        }

        protected void btnDisable_Click(object sender, EventArgs e)
        {
            List<string> SelectedIdentities = GetSelectedIdentities();

            if (SelectedIdentities.Count == 0)
            {
                messageBox.ShowWarningMessage("EXCHANGE_DISABLE_RULE_COUNT");
                return;
            }

            try
            {
                // Works like enabling: one call per rule, stopping at the first false result
                // without rebinding.
                foreach (string identity in SelectedIdentities)
                {
                    if (!ES.Services.ExchangeServer.DisableMailboxRule(PanelRequest.AccountID, identity))
                    {
                        messageBox.ShowErrorMessage("EXCHANGE_RULE_DISABLED");
                        return;
                    }
                }
                messageBox.ShowSuccessMessage("EXCHANGE_RULE_DISABLED");

                BindRules();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
            }
        }

        /// <summary>
        /// Returns the data key of each checked row, in grid order; an empty list means nothing is
        /// ticked.
        /// </summary>
        private List<string> GetSelectedIdentities()
        {
            List<string> identities = new List<string>();
            for (int i = 0; i < gvRules.Rows.Count; ++i)
            {
                if (((CheckBox)gvRules.Rows[i].FindControl("chkSelect")).Checked)
                {
                    // get selected rule names
                    identities.Add((string)gvRules.DataKeys[i].Value);
                }
            }
            return identities;
        }

        protected void gvRules_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName == "EditRule")
            {
                ctrlRule.SetIdentity(e.CommandArgument.ToString());
                SetEditMode(true);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            // Only navigates to the mailbox list; each action on this page has already called the
            // server.
            this.Response.Redirect(PortalUtils.EditUrl("ItemID", PanelRequest.ItemID.ToString(),
                "mailboxes",
                "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Makes no server call and only shows the success message.
            messageBox.ShowSuccessMessage("REQUEST_COMPLETED_SUCCESFULLY");
        }
    }
}
