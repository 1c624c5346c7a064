/*
 * Code-behind for the list of Exchange mailbox rules, shown either globally or for one
 * organization depending on the "pid" request value. Row commands delete a rule or queue applying
 * or removing it for all mailboxes. In organization mode the add button loads the space quota and
 * enables itself from it.
 */
using TalleRex.EnterpriseServer;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeMailboxRules : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // In global mode the list is indented, its title is hidden, and the quota panel stays
            // hidden.
            if (IsGlobal)
            {
                divContent.Style.Add("margin-left", "20px");
                MailboxRulesDataTable.Template.Title.Visible = false;
            }

            if (!IsPostBack)
            {
                pnlQuota.Visible = !IsGlobal;
            }
        }

        public bool IsGlobal
        {
            get
            {
                return Context.Request["pid"] == "GlobalExchangeMailboxRules";
            }
        }

        /// <summary>
        /// Null in global mode, so service calls cover every organization instead of one.
        /// </summary>
        public int? ItemId
        {
            get
            {
                if (IsGlobal)
                    return null;

                return PanelRequest.ItemID;
            }
        }

        protected void btnAddMailboxRule_Click(object sender, EventArgs e)
        {
            if (IsGlobal)
            {
                Response.Redirect(EditUrl("add_exchangemailboxrule"));
                return;
            }
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "add_exchangemailboxrule", "SpaceID=" + PanelSecurity.PackageId));
        }

        protected void gvMailboxRule_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName ==  "DeleteItem")
            {
                // A non-numeric argument yields rule id 0.
                int ruleId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
                try
                {
                    var result = ES.Services.ExchangeServer.DeleteExchangeMailboxRule(ruleId);
                    // A negative service result is an error code shown through the message box;
                    // zero or above counts as success.
                    if (result < 0)
                    {
                        messageBox.ShowResultMessage(result);
                        return;
                    }

                    ShowSuccessMessage("REQUEST_COMPLETED_SUCCESFULLY");
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("EXCHANGE_SAVE_RULE", ex);
                }
            }
            else if (e.CommandName == "ApplyToAll")
            {
                int ruleId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
                try
                {
                    // These calls only queue a task, so the message reports that a task was added
                    // rather than that the rule was applied.
                    ES.Services.ExchangeServer.MailboxRuleApplyToAll(ruleId, IsGlobal ? null : ItemId);
                    ShowSuccessMessage("TASK_ADDED_SUCCESFULLY");
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("EXCHANGE_ADD_TASK", ex);
                }
            }
            else if (e.CommandName == "RemoveFromAll")
            {
                int ruleId = Utils.ParseInt(e.CommandArgument.ToString(), 0);
                try
                {
                    ES.Services.ExchangeServer.MailboxRuleRemoveFromAll(ruleId, IsGlobal ? null : ItemId);
                    ShowSuccessMessage("TASK_ADDED_SUCCESFULLY");
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("EXCHANGE_ADD_TASK", ex);
                }
            }
        }

        protected void AddButton_Load(object sender, EventArgs e)
        {
            if (!IsGlobal)
            {
                var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
                // The allocated value -1 is treated as unlimited below: no available count is set
                // and the button stays enabled.
                int quota = context.Quotas["Exchange2013.MailboxRulesCount"].QuotaAllocatedValue;

                int usedCount = ES.Services.ExchangeServer.GetExchangeMailboxOrgRulesCount(ItemId);
                // The space's usage counts the rules of every organization in it, so the others'
                // share is that total minus this organization's count; for example 7 total and 3
                // here gives 4 used by others.
                int totalCount = context.Quotas["Exchange2013.MailboxRulesCount"].QuotaUsedValue;


                rulesQuota.QuotaUsedValue = usedCount;
                rulesQuota.QuotaUsedOthersValue = totalCount - usedCount;
                rulesQuota.QuotaValue = quota;

                // For example, quota 10, 7 used in the space and 3 in this organization gives 3
                // available. The button stays enabled because 10 exceeds this organization's 3.
                if (quota != -1) rulesQuota.QuotaAvailable = quota - totalCount;
                ((Button)sender).Enabled = quota == -1 || quota > rulesQuota.QuotaUsedValue;
            }
        }
    }
}
