/*
 * Edits the cloud agreement policy settings: display limits, agreement and thank-you messages, an
 * admin notification flag, and an uploaded agreement file kept as Base64 text. BindSettings copies
 * stored values into the controls, and PreRender rebinds them from freshly loaded settings on
 * first render. SaveSettings first settles the file data, taking a new upload or else the stored
 * value fetched through UserAgreementData. It then writes the other fields into the caller's
 * settings object.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using ES = TalleRex.EnterpriseServer;
using System.IO;

namespace TalleRex.Portal
{
    public partial class SettingsCloudAgreementPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        private string _userAgreementData;

        /// <summary>
        ///  Gets user agreement pdf data
        /// </summary>
        protected string UserAgreementData
        {
            get
            {
                // Fetched lazily and kept for the rest of the request; an empty stored value is
                // fetched again on every read.
                if (string.IsNullOrEmpty(this._userAgreementData))
                {
                    UserSettings settings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "CloudAgreementPolicy");
                    return _userAgreementData = settings["AgreementPdfData"];
                }
                return _userAgreementData;
            }
        }

        /// <summary>
        /// Runs after BindSettings and fills the controls with stored values on the first render,
        /// without discarding input entered before a postback.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                RestoreSettingsFromDb();
            }
        }

        public void BindSettings(UserSettings settings)
        {
            this.ModuleTitleName("SettingsCloudAgreementPolicy");
            // Defaults apply only when the value is null; an empty stored string stays empty.
            this.txtLimitOfShow.Text = settings["LimitOfShowCloudAgreement"] ?? "1000";
            this.txtLimitOfShowTime.Text = settings["LimitOfShowTimeCloudAgreement"] ?? "10";
            this.ckAgreementMessage.Text = settings["AgreementMessage"];
            this.ckThankYouMessage.Text = settings["AgreementThankYou"];
            this.chkSendAcceptanceToAdmin.Checked = settings["SendAcceptanceToAdmin"] == "1";

        }

        private void AdjustAgreementText(UserSettings settings)
        {
            byte[] agreementPdfData = new Byte[0];

            // A file is read only when the posted file has a name, and its full stream length is
            // read after a cast to int.
            if (!string.IsNullOrEmpty(this.uploadAgreement.PostedFile?.FileName))
            {
                Stream fs = this.uploadAgreement.PostedFile.InputStream;
                using (BinaryReader br = new BinaryReader(fs))
                {
                    agreementPdfData = br.ReadBytes((Int32)fs.Length);
                }
            }

            if (agreementPdfData.Length > 0)
            {
                settings["AgreementPdfData"] = Convert.ToBase64String(agreementPdfData) ?? "";
            }
            else
            {
                // Without a new upload the previously stored file data is written back, so saving
                // without a file keeps the existing agreement.
                settings["AgreementPdfData"] = this.UserAgreementData;
            }
        }

        public void SaveSettings(UserSettings settings)
        {
            this.AdjustAgreementText(settings);

            UsersHelper.InvalidateCachedUserSettings(PanelSecurity.EffectiveUserId, "CloudAgreementPolicy");
            settings["LimitOfShowTimeCloudAgreement"] = txtLimitOfShowTime.Text;
            settings["LimitOfShowCloudAgreement"] = txtLimitOfShow.Text;
            settings["AgreementMessage"] = this.ckAgreementMessage.Text;
            settings["AgreementThankYou"] = this.ckThankYouMessage.Text;
            // Stored as 1 or 0, matching the comparison BindSettings uses.
            settings["SendAcceptanceToAdmin"] = this.chkSendAcceptanceToAdmin.Checked ? "1" : "0";
        }

      
        /// <summary>
        /// Reloads from the service rather than using the settings object given to BindSettings.
        /// </summary>
        private void RestoreSettingsFromDb()
        {
            UserSettings settings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "CloudAgreementPolicy");
            this.BindSettings(settings);
        }
    }
}
