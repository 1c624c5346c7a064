/*
 * Creates a retention policy from the values in the policyEdit control and, on success, redirects
 * to the policy listing; Cancel goes to the listing without saving.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicyCreate : EoRetentionPolicyModuleBase
    {
        protected void btnCreate_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var policy = policyEdit.GetItem();
                ES.Services.ExchangeOnline.CreateRetentionPolicy(PanelRequest.ItemID, policy);
                messageBox.ShowSuccessMessage("EO_RETENTION_POLICY_CREATE");
                // Reached only when the create call returns without throwing; on failure the page
                // stays open with the entered values and an error message.
                Response.Redirect(_urlHelper.GetListingUrl());
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_RETENTION_POLICY_CREATE", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(_urlHelper.GetListingUrl());
        }
    }
}
