/*
 * Shows the journaling-rule quota and sends the user to the creation page. It also deletes a rule
 * when a grid raises its DeleteItem command. The quota figures are bound on the first request and
 * again after each successful delete.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using TalleRex.Portal;


namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeJournalRules : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks do not rebind here; the delete handler calls BindStats itself once the
            // server call succeeds.
            if (!IsPostBack)
                BindStats();
        }

        private void BindStats()
        {
            TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics stats = ES.Services.ExchangeServer.GetOrganizationStatisticsByOrganization(PanelRequest.ItemID);
            listsQuota.QuotaUsedValue = stats.CreatedJournalingRulesCurrentOrganization;
            // Usage by others is the total created minus this organization's share; for example, 7
            // created overall with 3 here gives 4.
            listsQuota.QuotaUsedOthersValue = stats.CreatedJournalingRules - stats.CreatedJournalingRulesCurrentOrganization;
            listsQuota.QuotaValue = stats.AllocatedJournalingRules;
            // An allocation of -1 leaves QuotaAvailable unset; for example, 10 allocated and 7
            // created gives 3 available.
            if (stats.AllocatedJournalingRules != -1)
            {
                listsQuota.QuotaAvailable = stats.AllocatedJournalingRules - stats.CreatedJournalingRules;
            }
        }

        protected void btnCreateList_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "create_jrules",
                "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }

        protected void gvLists_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // delete item
                int itemId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                try
                {
                    // If the command argument is not a number, ParseInt yields 0, and that value
                    // is passed as the contact ID.
                    int result = ES.Services.ExchangeServer.DeleteJournalingContact(PanelRequest.ItemID, itemId);

                    // On a negative result code, the message is shown and the quota figures keep
                    // their previous values.
                    if (result < 0)
                    {
                        messageBox.ShowResultMessage(result);
                        return;
                    }

                    BindStats();
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("EXCHANGE_DELETE_JOURNALING_RULE", ex);
                }
            }
        }
    }
}
