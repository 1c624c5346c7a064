/*
 * Edits the organization-wide SharePoint Online storage limits, a maximum size and a warning size.
 * On the first load both quota editors are capped at the organization's available usage and filled
 * with the organization's stored values. The Save and Save and Apply buttons both call Save and
 * differ only in the apply flag they pass to the enterprise server.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SharePointOnlineStorageSettings : TalleRexModuleBase
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected SimpleMessageBox messageBox;
        protected CollapsiblePanel secStorageLimits;
        protected Panel StorageLimits;
        protected Localize locMaxStorage;
        protected QuotaEditor maxStorageSettingsValue;
        protected Localize locWarningStorage;
        protected QuotaEditor warningValue;
        protected SimpleButton btnSave;
        protected SimpleButton btnSaveApply;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every request, including postbacks, so the editor always shows its unlimited
            // label.
            warningValue.UnlimitedText = GetLocalizedString("WarningUnlimitedValue");

            if (!IsPostBack)
            {
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                var available = ES.Services.SharePointOnline.GetAvailableUsage(PanelRequest.ItemID);
                var context = ES.Services.Packages.GetPackageContext(PanelSecurity.PackageId);

                // Both editors share one parent limit, the available usage rounded to an integer.
                maxStorageSettingsValue.ParentQuotaValue = warningValue.ParentQuotaValue = Convert.ToInt32(available);
                maxStorageSettingsValue.QuotaValue = org.MaxSharePointOnlineStorage;
                warningValue.QuotaValue = org.WarningSharePointOnlineStorage;
            }
        }

        private void Save(bool apply)
        {
            try
            {
                int result = ES.Services.SharePointOnline.SetSharePpointOnlineStorageSettings(PanelRequest.ItemID,
                                                                                    maxStorageSettingsValue.QuotaValue,
                                                                                    warningValue.QuotaValue, apply);
                // A negative result is a service error code; the success message is shown only
                // otherwise.
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }

                messageBox.ShowSuccessMessage("SHAREPOINT_ONLINE_UPDATE_QUOTAS");
            }
            catch (Exception)
            {
                // Exceptions are reported under the same message key, in error form, without the
                // exception details.
                messageBox.ShowErrorMessage("SHAREPOINT_ONLINE_UPDATE_QUOTAS");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Save(false);
        }

        protected void btnSaveApply_Click(object sender, EventArgs e)
        {
            Save(true);
        }
    }
}
