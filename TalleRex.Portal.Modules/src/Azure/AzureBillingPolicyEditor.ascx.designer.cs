namespace TalleRex.Portal.Azure
{
    public partial class AzureBillingPolicyEditor
    {
        protected global::System.Web.UI.UpdatePanel AzureBillingPolicyPanel;
        protected global::System.Web.UI.WebControls.Label lblPartnerType;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlPartnerType;
        protected global::System.Web.UI.WebControls.Label lblStartBillingDay;
        protected global::System.Web.UI.WebControls.TextBox txtStartBillingDay;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireMaxLength;
        protected global::System.Web.UI.WebControls.RangeValidator valRange;
        protected global::System.Web.UI.WebControls.Label lblBudgetDefault;
        protected global::System.Web.UI.WebControls.TextBox txtBudgetDefault;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator1;
        protected global::System.Web.UI.WebControls.Label lblAzureCreditInterval;
        protected global::System.Web.UI.WebControls.TextBox txtAzureCreditInterval;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator4;
        protected global::System.Web.UI.WebControls.Label lblSubscriptionType;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSubscriptionType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGranularity;
        protected global::System.Web.UI.WebControls.Label lblGranularity;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlGranularity;
        protected global::System.Web.UI.WebControls.Label lblMaxConsumptionLimit;
        protected global::System.Web.UI.WebControls.TextBox txtMaxConsumptionLimit;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator2;
        protected global::System.Web.UI.WebControls.Label lblWaringPercentage;
        protected global::System.Web.UI.WebControls.TextBox txtWaringPercentage;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator3;
        protected global::System.Web.UI.WebControls.Label lblAzureBudgetExceedAlert;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAzureBudgetExceedAlert;
        protected global::System.Web.UI.WebControls.Label lblAzureBudgetWarningAlert;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlAzureBudgetWarningAlert;
        protected global::System.Web.UI.WebControls.Label lblDefaultAdminName;
        protected global::System.Web.UI.WebControls.TextBox txtAdminUsername;
        protected global::System.Web.UI.WebControls.Label lblCollectAdditionalSubscriptions;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkCollectAdditionalSubscriptions;
    }
}
