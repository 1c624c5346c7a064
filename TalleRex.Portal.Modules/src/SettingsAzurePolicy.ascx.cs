/*
 * Settings editor that binds and saves Azure policy values on the shared UserSettings. Two values
 * are copied between settings keys and editor controls, and three nested editors bind and save
 * themselves on the same settings object. Messages raised by the authorize editor are shown in
 * this control's message box.
 */
namespace TalleRex.Portal
{
    using Azure;
    using System;
    using WebPortal;

    public partial class SettingsAzurePolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // clear
            this.messageBox.HideMessage();
        }


        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsAzurePolicy");

            this.azureBillingPolicy.Value = settings["AzureBillingPolicy"];
            this.OMSWorkspacePolicy.Value = settings["OMSWorkspacePolicy"];
            this.AuthorizePolicyEditor1.BindSettings(settings);
            this.MsolServicePolicyEditor1.BindSettings(settings);
            this.AipPolicyEditor1.BindSettings(settings);
        }

        public void SaveSettings(UserSettings settings)
        {
            settings["AzureBillingPolicy"] = this.azureBillingPolicy.Value;
            settings["OMSWorkspacePolicy"] = this.OMSWorkspacePolicy.Value;
            this.AuthorizePolicyEditor1.SaveSettings(settings);
            this.MsolServicePolicyEditor1.SaveSettings(settings);
            this.AipPolicyEditor1.SaveSettings(settings);
        }

        protected void AuthorizePolicyEditor1_OnAuthorizeMessage(object sender, Portal.ExchangeServer.UserControls.MessageEventArgs e)
        {
            // Message types other than Error and Success are ignored.
            if (e.Type == MessageBoxType.Error)
            {
                this.messageBox.ShowErrorMessage(e.Message);
            }
            else if (e.Type == MessageBoxType.Success)
            {
                this.messageBox.ShowSuccessMessage(e.Message);
            }
        }
    }
}
