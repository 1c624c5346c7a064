/*
 * Manages retention policy tags with one editTag control that is used for both creating and
 * updating. ClearEditValues puts the page in add mode, with the editor empty and only Add enabled.
 * An EditItem row command puts it in update mode, with the tag loaded, Update and Cancel enabled
 * and Add disabled. Delete, a successful create and Cancel return to add mode, while an update
 * leaves the page in update mode.
 */
using System;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicyTags : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                ClearEditValues();
            }
        }

        protected void gvPolicy_RowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // The argument is read for every command name; commands other than DeleteItem and
            // EditItem fall through the switch with no effect.
            string policyTagname = e.CommandArgument.ToString();

            switch (e.CommandName)
            {
                case "DeleteItem":
                    try
                    {
                        ES.Services.ExchangeOnline.RemoveRetentionPolicyTag(PanelRequest.ItemID, policyTagname);
                        // Clearing after a delete keeps a removed tag from staying loaded in the
                        // editor.
                        ClearEditValues();
                        messageBox.ShowSuccessMessage("EXCHANGE_DELETE_RETENTIONPOLICY");
                    }
                    catch (Exception)
                    {
                        // The exception detail is not passed on here, unlike in the other
                        // handlers.
                        messageBox.ShowErrorMessage("EXCHANGE_DELETE_RETENTIONPOLICY");
                    }
                    break;
                case "EditItem":
                    var tag = ES.Services.ExchangeOnline.GetRetentionPolicyTag(PanelRequest.ItemID, policyTagname);
                    editTag.SetTag(tag);
                    btnUpdatePolicy.Enabled = true;
                    btnCancelPolicy.Enabled = true;
                    btnAddPolicy.Enabled = false;
                    break;            
            }
        }

        protected void btnAddPolicy_Click(object sender, EventArgs e)
        {
            // Only validators in the CreatePolicy group run, so IsValid below reflects just that
            // group.
            Page.Validate("CreatePolicy");

            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var tag = editTag.GetTag();
                var res = ES.Services.ExchangeOnline.CreateRetentionPolicyTag(PanelRequest.ItemID, tag);

                // Values are kept when the result reports failure so they can be corrected;
                // ShowMessage then reports the result either way.
                if (res.IsSuccess)
                {
                    ClearEditValues();
                }

                messageBox.ShowMessage(res, "EXCHANGE_UPDATERETENTIONPOLICY", null);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATERETENTIONPOLICY", ex);
            }
        }

        protected void btnUpdatePolicy_Click(object sender, EventArgs e)
        {

            Page.Validate("CreatePolicy");

            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var tag = editTag.GetTag();
                // No clear follows, so the edited tag stays loaded with Update still enabled for
                // further changes.
                var res = ES.Services.ExchangeOnline.UpdateRetentionPolicyTag(PanelRequest.ItemID, tag);

                messageBox.ShowMessage(res, "EXCHANGE_UPDATERETENTIONPOLICY", null);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EXCHANGE_UPDATERETENTIONPOLICY", ex);
            }
        }
        
        protected void btnCancelPolicy_Click(object sender, EventArgs e)
        {
            ClearEditValues();
        }

        protected void ClearEditValues()
        {            
            editTag.Clear();
            btnAddPolicy.Enabled = true;
            btnUpdatePolicy.Enabled = false;
            btnCancelPolicy.Enabled = false;
        }
    }
}
