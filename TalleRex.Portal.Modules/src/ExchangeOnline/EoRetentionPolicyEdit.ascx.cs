/*
 * Loads the retention policy named by the request into the policyEdit control on the first
 * request, and writes the control's values back through UpdateRetentionPolicy on save.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicyEdit : EoRetentionPolicyModuleBase
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Loading only on the first request keeps the user's edits across postbacks instead of
            // overwriting them with the stored policy.
            if (!Page.IsPostBack)
            {
                var policy = ES.Services.ExchangeOnline.GetRetentionPolicy(PanelRequest.ItemID, PanelRequest.Name);
                policyEdit.SetItem(policy);
            }

        }

        protected override bool Save()
        {
            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                var policy = policyEdit.GetItem();
                ES.Services.ExchangeOnline.UpdateRetentionPolicy(PanelRequest.ItemID, policy);
                messageBox.ShowSuccessMessage("EO_RETENTION_POLICY_EDIT");
                // True only after the update call returns; an invalid page and a service error
                // both give false.
                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_RETENTION_POLICY_EDIT",ex);
                return false;
            }
        }
    }
}
