/*
 * Shows an organization item's email signatures and lets the user choose its default signature. On
 * the first request the stored settings and the signature list are loaded. The list fills both the
 * default-signature drop-down and the repeater. Saving re-reads the stored settings, applies the
 * drop-down choice and writes them back. Add and edit links lead to the edit_email_signature
 * control, and edit links carry the signature ID.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Core.Utilities;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class EmailSignatureManagement : TalleRexModuleBase
    {
        #region Constants

        /// <summary>
        /// The same key labels both the success and the error message for the save.
        /// </summary>
        private const string UpdateDefaultEmailSignatureMessageKey = "UPDATE_DEFAULT_EMAIL_SIGNATURE";

        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindSettings();
            }
        }

        #endregion

        #region Private Methods

        private void BindSettings()
        {
            var signatureSettings = ES.Services.Organizations.GetOrganizationEmailSignatureSettings(PanelRequest.ItemID);
            var signatures = ES.Services.Organizations.GetOrganizationEmailSignatures(PanelRequest.ItemID);
            BindDefaultSignatureDropDown(signatures);

            // Runs after the drop-down is filled, so the stored ID can match one of the items just
            // added.
            ddlDefaultSignature.SelectedValue = signatureSettings.SignatureId.ToString();

            rptSignatures.DataSource = signatures;
            rptSignatures.DataBind();
        }

        private void BindDefaultSignatureDropDown(IEnumerable<EmailSignature> signatures)
        {
            ddlDefaultSignature.Items.Clear();
            // Value "0" stands for no default signature and is saved as SignatureId 0.
            ddlDefaultSignature.Items.Add(new System.Web.UI.WebControls.ListItem("(None)", "0"));

            foreach (var signature in signatures)
            {
                ddlDefaultSignature.Items.Add(new System.Web.UI.WebControls.ListItem(signature.Name, signature.ID.ToString()));
            }
        }

        private EmailSignatureSettings GetSettings()
        {
            // Settings are fetched fresh so that fields this page does not edit are sent back
            // unchanged.
            var settings = ES.Services.Organizations.GetOrganizationEmailSignatureSettings(PanelRequest.ItemID);

            settings.AllowUserControl = true;
            settings.SignatureId = int.Parse(ddlDefaultSignature.SelectedValue);

            return settings;
        }

        private bool SaveEmailSignatureSettingsSettings()
        {
            try
            {
                ES.Services.Organizations.UpdateOrganizationEmailSignatureSettings(PanelRequest.ItemID, GetSettings());
            }
            catch (Exception ex)
            {
                // Logs the full exception with the item ID. The user only sees the localized error
                // message.
                TalleRex.Core.Utilities.EventLoggerHelperGeneral.WriteError(ex, $"Error on saving Email Signature Settings. Item Id:'{PanelRequest.ItemID}'" );
                messageBox.ShowErrorMessage(UpdateDefaultEmailSignatureMessageKey);
                return false;
            }

            messageBox.ShowSuccessMessage(UpdateDefaultEmailSignatureMessageKey);

            return true;
        }

        #endregion

        #region Event handlers

        protected void buttonPanel_SaveClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;
            SaveEmailSignatureSettingsSettings();
        }

        protected void buttonPanel_SaveExitClick(object sender, EventArgs e)
        {

            if (!Page.IsValid)
                return;

            // Redirects to the user's home page only when the save succeeded; otherwise the error
            // message stays visible.
            if (SaveEmailSignatureSettingsSettings())
                Response.Redirect(NavigatePageURL("Home", "UserID", PanelSecurity.SelectedUserId.ToString()));
        }

        protected void btnAddSignature_Click(object sender, EventArgs e)
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "edit_email_signature", $"SpaceID={PanelSecurity.PackageId}")); 
        }

        public string GetEmailSignatureEditUrl(string signatureId)
        {
            // The EmailSignatureId parameter is what switches the edit control into edit mode.
            return EditUrl("ItemID", PanelRequest.ItemID.ToString(), "edit_email_signature", $"SpaceID={PanelSecurity.PackageId}", $"EmailSignatureId={signatureId}");
        }

        #endregion
    }
}
