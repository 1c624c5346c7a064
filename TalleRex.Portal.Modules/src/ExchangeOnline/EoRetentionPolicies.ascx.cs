/*
 * Drives the retention policy list: a DeleteItem row command removes the policy named by its
 * argument, the add button redirects to the creation URL, and a hidden field receives an edit URL
 * when it loads.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicies : EoRetentionPolicyModuleBase
    {
        protected void gvPolicies_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                string policyName = e.CommandArgument.ToString();

                try
                {
                    ES.Services.ExchangeOnline.RemoveRetentionPolicy(PanelRequest.ItemID, policyName);
                    messageBox.ShowSuccessMessage("EO_DELETE_RETENTION_POLICY");
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("EO_DELETE_RETENTION_POLICY", ex);
                }
            }
        }

        protected void btnAddPolicy_Click(object sender, EventArgs e)
        {
            Response.Redirect(_urlHelper.GetCreatingUrl());
        }

        protected void EditUrlValue_Load(object sender, EventArgs e)
        {
            (sender as HiddenField).Value = _urlHelper.GetEditUrl(string.Empty);

        }
    }
}
