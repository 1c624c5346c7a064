/*
 * Creates a journaling contact from the typed display name. When the server returns the new
 * account ID, it opens the journaling settings page for that account. A negative result or an
 * exception keeps the user here with a message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;
using TalleRex.Portal;
namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeCreateJournalRule : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnCreate_Click(object sender, EventArgs e)
        {
            CreateDistributionList();
        }

        private void CreateDistributionList()
        {
            // Stops before any server call when a validator fails, such as the required display
            // name.
            if (!Page.IsValid)
                return;

            try
            {
                int result = ES.Services.ExchangeServer.CreateJournalingContact(PanelRequest.ItemID, txtDisplayName.Text.Trim());

                // A negative return is a result code rather than an ID, so it is shown and no
                // redirect happens.
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                // The returned ID becomes AccountID for jrules_settings, and ItemID and SpaceID
                // are carried along unchanged.
                Response.Redirect(EditUrl("AccountID", result.ToString(), "jrules_settings",
                    "SpaceID=" + PanelSecurity.PackageId.ToString(),
                    "ItemID=" + PanelRequest.ItemID.ToString()));
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_CREATE_JOURNALING_RULE", ex);
            }
        }
    }
}
