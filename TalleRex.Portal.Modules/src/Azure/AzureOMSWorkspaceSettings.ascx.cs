/*
 * Hosts the OMS workspace control for an organization. On first load it shows the organization ID
 * and binds the control, and the results the control raises appear in the page's message box.
 */
using System;
using System.Web;
using System.Web.UI;
using TalleRex.Portal.ExchangeServer.UserControls;

namespace TalleRex.Portal.Azure
{
    public partial class AzureOMSWorkspaceSettings : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            messageBox.HideMessage();

            if (!IsPostBack)
            {
                var org = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                litOrganizationName.Text = org.OrganizationId;
                OMSWorkspaceControl.BindOMSWorkspaceControls();
            }
        }

        protected void OMSWorkspaceControl_OnShowResultMessage(object sender, MessageEventArgs e)
        {
            ShowResultMessage(e);
        }

        private void ShowResultMessage(MessageEventArgs e)
        {
            // The box is hidden on every load and before each result, so only the latest message
            // shows; types other than Information and Error leave it hidden.
            messageBox.HideMessage();
            switch (e.Type)
            {
                case MessageBoxType.Information:
                    messageBox.ShowSuccessMessage(e.Message);
                    break;
                case MessageBoxType.Error:
                    messageBox.ShowErrorMessageWithExtractingFromServerException(e.Message, e.Exception);
                    break;
            }
        }
    }
}
