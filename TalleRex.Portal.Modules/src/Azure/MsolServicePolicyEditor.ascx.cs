/*
 * Edits account-level online-service settings: default domain, partner user name, region and
 * currency. It also shows when the partner password expires. BindSettings fills the boxes from
 * stored settings, and SaveSettings writes the four values back under the same keys. A drop-down
 * of services lets the user test one with VerifyServiceSettings and see a success or error banner.
 * A delete button, shown only while stored service properties exist, removes them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Azure
{
    public partial class MsolServicePolicyEditor : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindMsolServices();
            }
            // Checked on every request so the button follows the current stored state, including
            // after another user deletes the properties.
            btnDeleteMsolServicesSettings.Visible = ES.Services.MicrosoftOnline.IsExistsMsolServicesProperties();
            // Banners start hidden on each request; only the test handler turns one on.
            divError.Visible = false;
            divSuccess.Visible = false;
        }

        private void BindMsolServices()
        {
            ServiceInfo[] services = ES.Services.MicrosoftOnline.GetAllMsolServices(PanelSecurity.EffectiveUserId);

            ddlMsolServices.DataSource = services.Select(s => new {Value = s.ServiceId.ToString(), Text =  s.ServerName + ". " + s.ServiceName});
            ddlMsolServices.DataTextField = "Text";
            ddlMsolServices.DataValueField = "Value";
            ddlMsolServices.DataBind();
        }

        public void BindSettings(UserSettings settings)
        {
            txtDefaultDomain.Text = settings["MsolDefaultDomain"];
            txtPartnerUsername.Text = settings["MsolPartnerUserName"];
            // Missing currency and region default to USD and US.
            txtAzureCurrency.Text = settings["MsolAzureCurrency"] ?? "USD";
            txtAzureRegion.Text = settings["MsolAzureRegion"] ?? "US";

            Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo info = ES.Services.MicrosoftOnline.GetPartnerPasswordExpiryInfo(0);
            // TimeSpan.Days truncates, so an expiry 3 days 20 hours away shows "3 Days left"; no
            // expiry time leaves the label empty.
            lblPasswordExpirationTime.Text = info.PasswordExpiryLocalTime != null ? 
                  $"{info.PasswordExpiryLocalTime} ({info.PasswordExpiryLocalTime.Value.Subtract(DateTime.Now).Days} Days left)" : "";
            // The date is highlighted only when the service reports that a notification is needed.
            if (info.IsNeedNotification)
            {
                lblPasswordExpirationTime.ForeColor = Color.OrangeRed;
            }
        }

        public void SaveSettings(UserSettings settings)
        {
            settings["MsolDefaultDomain"] = txtDefaultDomain.Text;
            settings["MsolPartnerUserName"] = txtPartnerUsername.Text;
            settings["MsolAzureRegion"] = txtAzureRegion.Text;
            settings["MsolAzureCurrency"] = txtAzureCurrency.Text;
        }

        protected void btnDeleteMsolServicesSettings_OnClick(object sender, EventArgs e)
        {
            ES.Services.MicrosoftOnline.DeleteMsolServicesProperties();
            // Hidden at once so the button disappears in this response after the delete.
            btnDeleteMsolServicesSettings.Visible = false;
        }

        protected void btnTestMsolService_OnClick(object sender, EventArgs e)
        {
            // The selected value is the service id string bound in BindMsolServices.
            var result = ES.Services.MicrosoftOnline.VerifyServiceSettings(int.Parse(ddlMsolServices.SelectedValue));
            if (result.IsSuccess)
            {
                divError.Visible = false;
                divSuccess.Visible = true;
                litSuccesssMessage.Text = GetLocalizedString("Success.MOS_SERVICE_SETTINGS");
            }
            else
            {
                divError.Visible = true;
                divSuccess.Visible = false;
                // Shows only the first error code; an empty list gives null, and the literal
                // renders nothing.
                litErrorMessage.Text = result.ErrorCodes.FirstOrDefault();
            }
            // Refreshes the panel so the banner change reaches the browser in the partial
            // postback.
            MsolServicePropertiesPanel.Update();
        }

        protected void ddlMsolServices_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A new selection clears the previous service's test result.
            divError.Visible = false;
            divSuccess.Visible = false;
            MsolServicePropertiesPanel.Update();
        }

    }
}
