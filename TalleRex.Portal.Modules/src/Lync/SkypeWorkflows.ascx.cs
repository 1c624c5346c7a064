/*
 * Lists the item's response group workflows. A create button opens the new-workflow editor for
 * this item and package, and a row command deletes a workflow through the enterprise server,
 * showing any failure in the message box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.Lync
{
    public partial class SkypeWorkflows : TalleRexSkypeModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        protected void btnCreate_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "new_skype_workflow", "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }

        /// <summary>
        /// Only the DeleteItem command does anything; its argument is sent as a string to name the
        /// workflow to remove.
        /// </summary>
        protected void gv_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                try
                {
                    ES.Services.Lync.RemoveRgsWorkflow(PanelRequest.ItemID, e.CommandArgument.ToString());
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("DELETE_LYNC_USERS", ex);
                }
            }
        }

    }
}
