/*
 * Backs a mailbox list page. The create button redirects to the mailbox creation page for the
 * current item and space. Load handlers on the filter checkboxes and the hidden account-type field
 * keep references to the controls that raised them. A "SecurityClick" row command from the mailbox
 * table asks the email security service for a ticket and opens the returned address in a browser
 * window.
 */
using System;
using System.Web.UI;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using TalleRex.Portal.ExchangeOnline.UserControls;
using Localize = System.Web.UI.WebControls.Localize;
using CheckBox = System.Web.UI.WebControls.CheckBox;
using HiddenField = System.Web.UI.WebControls.HiddenField;

namespace TalleRex.Portal.ExchangeOnline
{


    public class ExchangeOnlineMailBoxes : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;

        protected Localize Localize1;

        protected BootstrapDropDownList FilterColumn;

        protected SimpleButton btnCreateMailbox;

        protected EoMailboxListActions eoMailboxListActions;
        protected CheckBox chkMailboxes;
        protected CheckBox chkResourceMailboxes;
        protected CheckBox chkSharedMailboxes;
        protected HiddenField AccountTypes;
        protected Localize locTotal;
        protected System.Web.UI.WebControls.Label lblTotal;

        HiddenField Account;
        CheckBox Mailboxes, ResourceMailboxes, SharedMailboxes;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Redirects to the "eo_create_mailbox" control key with the current ItemID and SpaceID, so
        /// the create page opens for the same item and package.
        /// </summary>
        protected void btnCreateMailbox_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_create_mailbox",
                "SpaceID=" + PanelSecurity.PackageId));
        }

        /// <summary>
        /// Each of these Load handlers stores its sender in a private field; `as` leaves the field
        /// null when the sender is not of the expected control type.
        /// </summary>
        protected void AccountTypes_Load(object sender, EventArgs e)
        {
            Account = sender as HiddenField;
        }

        protected void chkMailboxes_Load(object sender, EventArgs e)
        {
            Mailboxes = sender as CheckBox;
        }

        protected void chkResourceMailboxes_Load(object sender, EventArgs e)
        {
            ResourceMailboxes = sender as CheckBox;
        }

        protected void chkSharedMailboxes_Load(object sender, EventArgs e)
        {
            SharedMailboxes = sender as CheckBox;

        }

        /// <summary>
        /// Acts only on the "SecurityClick" command and passes the row's CommandArgument on as a
        /// string id; any other command name does nothing.
        /// </summary>
        protected void exchangeOnlineMailboxesDataTable_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (e.CommandName == "SecurityClick")
            {
                SecurityClick(e.CommandArgument.ToString());
            }
        }

        /// <summary>
        /// Returns with no message when the id is null or empty, when the service returns null, or
        /// when the status is not Success.
        /// </summary>
        protected void SecurityClick(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return;
            }

            EmailSecurityResult result = ES.Services.EmailSecurity.GetAuthticket(PanelSecurity.PackageId,
                EmailSecurityUserRole.UserDomain, id);

            if (result != null)
            {
                if (result.Status == EmailSecurityStatus.Success)
                {
                    // The window name 'Domain' makes repeated clicks reuse one browser window.
                    // Because ScriptManager ignores a second registration with the same type and
                    // "SpamExperts" key, only one window.open runs per request; `true` wraps the
                    // script in script tags.
                    var script = @"window.open('" + result.Result + "', 'Domain');";
                    ScriptManager.RegisterClientScriptBlock(this, typeof(Page), "SpamExperts", script, true);
                }
            }
        }
    }
}
