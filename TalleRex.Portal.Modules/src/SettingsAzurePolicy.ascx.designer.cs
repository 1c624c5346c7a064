namespace TalleRex.Portal
{
    public partial class SettingsAzurePolicy
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.CollapsiblePanel secParameters;
        protected global::System.Web.UI.WebControls.Panel BillingPanel;
        protected global::TalleRex.Portal.Azure.AzureBillingPolicyEditor azureBillingPolicy;
        protected global::TalleRex.Portal.CollapsiblePanel secOMSWorkspaceWindowsEventLogs;
        protected global::System.Web.UI.WebControls.Panel OMSWorkspacePanel;
        protected global::TalleRex.Portal.Azure.OMSWorkspacePolicyEditor OMSWorkspacePolicy;
        protected global::TalleRex.Portal.CollapsiblePanel secAuthorizePolicy;
        protected global::System.Web.UI.WebControls.Panel AuthorizePolicyPanel;
        protected global::TalleRex.Portal.Azure.AuthorizePolicyEditor AuthorizePolicyEditor1;
        protected global::TalleRex.Portal.CollapsiblePanel secAipPolicy;
        protected global::System.Web.UI.WebControls.Panel AipPolicyPanel;
        protected global::TalleRex.Portal.Azure.AipPolicyEditor AipPolicyEditor1;
        protected global::TalleRex.Portal.CollapsiblePanel secMsolServicePolicy;
        protected global::System.Web.UI.WebControls.Panel MsolServicePolicyPanel;
        protected global::TalleRex.Portal.Azure.MsolServicePolicyEditor MsolServicePolicyEditor1;
    }
}
