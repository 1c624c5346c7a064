/*
 * Backs the dynamic distribution group list for the current item, handles deleting a group from
 * the data table, and starts the creation page. The row command handler parses the group Id from
 * the command argument and calls RemoveExchangeOnlineDynamicDistributionGroup. The create button's
 * Load handler also fills the total-count label.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroups : TalleRexControlBase
    {
        #region Constants

        /// <summary>
        /// Defines message key for delete DynamicDistributionGroup confirm result
        /// </summary>
        private const string DeleteDynamicDistributionGroupMessageKey = "EO_DELETE_DYNAMIC_DISTRIBUTION_GROUP";

        #endregion

        #region Pages

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        #endregion

        #region Controls

        /// <summary>
        /// Only the DeleteItem command is handled, and any other command name is ignored.
        /// </summary>
        protected void dynamicDistributionListsDataTable_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // An argument that does not parse as a Guid becomes Guid.Empty, which is reported
                // as a delete error without calling the server.
                var id = Utils.ParseGuid(e.CommandArgument.ToString(), Guid.Empty);
                if (id == Guid.Empty)
                {
                    messageBox.ShowErrorMessage(DeleteDynamicDistributionGroupMessageKey);
                    return;
                }

                try
                {
                    var result = ES.Services.ExchangeOnline.RemoveExchangeOnlineDynamicDistributionGroup(PanelRequest.ItemID, id.ToString());
                    // Success and failure both use the same message key, differing only in the
                    // message type shown.
                    if (result)
                    {
                        messageBox.ShowSuccessMessage(DeleteDynamicDistributionGroupMessageKey);
                        return;
                    }
                    messageBox.ShowErrorMessage(DeleteDynamicDistributionGroupMessageKey);
                }
                catch (Exception exception)
                {
                    messageBox.ShowErrorMessageWithExtractingFromServerException(DeleteDynamicDistributionGroupMessageKey, exception);
                }
            }
        }

        protected void btnCreateNewDynamicDistributionList_Click(object sender, EventArgs e)
        {
            // The URL targets the edit page key with the current ItemID and SpaceID, and no group
            // Id.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),"eo_dynamic_distribution_lists_edit", $"SpaceID={PanelSecurity.PackageId}"));
        }

        protected void btnCreateNewDynamicDistributionList_OnLoad(object sender, EventArgs e)
        {
            // This runs on every load of the button, postbacks included, and counts by fetching
            // the full group array and taking its Length.
            lblTotal.Text = ES.Services.ExchangeOnline.GetExchangeOnlineDynamicDistributionGroups(PanelRequest.ItemID).Length.ToString();
        }

        #endregion
    }
}
