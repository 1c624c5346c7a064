/*
 * Edits the settings of a scheduled Azure consumption report: whether to include the current and
 * the last period, which customer to report on and where to mail it. Page_Init binds the customer
 * drop-down. Its DataBinding handler lists an all-customers entry with value "0", followed by each
 * organization returned for the current space that has an O365 tenant id and an Azure subscription
 * id. SetParameters copies saved values into the controls and selects the saved customer in the
 * drop-down when it is listed. GetParameters returns the four values, reading the customer from
 * the drop-down rather than from its text box.
 */
using System;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureConsumedReport : EmptyView
    {
        private static readonly string EMAIL = "EMAIL";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string INCLUDE_LAST_PERIOD = "INCLUDE_LAST_PERIOD";
        private static readonly string INCLUDE_CURRENT_PERIOD = "INCLUDE_CURRENT_PERIOD";

        #region protected controls
        protected Label lblCustomer;
        protected TextBox txtCustomerItemId;
        protected BootstrapDropDownList ddlCustomerItemId;
        protected Label lblIncludeCurrentPeriod;
        protected CheckBox chkIncludeCurrentPeriod;
        protected Label lblEnableLastPeriod;
        protected CheckBox chkIncludeLastPeriod;
        protected Label lblEmail;
        protected TextBox txtEmail;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Binding in Page_Init fills the list, so SetParameters can look the saved customer up
            // in it.
            ddlCustomerItemId.DataBind();
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            SetParameter(chkIncludeCurrentPeriod, INCLUDE_CURRENT_PERIOD);
            SetParameter(chkIncludeLastPeriod, INCLUDE_LAST_PERIOD);
            SetParameter(txtCustomerItemId, CUSTOMER_ITEM_ID);
            SetParameter(txtEmail, EMAIL);
            // If no listed item matches the saved id, the selection is left alone, and the next
            // GetParameters call saves the drop-down's current value instead of the old id.
            if (ddlCustomerItemId.Items.FindByValue(txtCustomerItemId.Text) != null)
                ddlCustomerItemId.SelectedValue = txtCustomerItemId.Text;
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var chkIncludeCurrentPeriodParameter = GetParameter(chkIncludeCurrentPeriod, INCLUDE_CURRENT_PERIOD);
            var chkIncludeLastPeriodParameter = GetParameter(chkIncludeLastPeriod, INCLUDE_LAST_PERIOD);
            var sendToOrganizationParameter = GetParameter(ddlCustomerItemId, CUSTOMER_ITEM_ID);
            var adminEmailsParreamer = GetParameter(txtEmail, EMAIL);

            return new ScheduleTaskParameterInfo[]
                    {
                        chkIncludeCurrentPeriodParameter,
                        chkIncludeLastPeriodParameter,
                        sendToOrganizationParameter,
                        adminEmailsParreamer
                    };
        }

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;
            Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

            // Added before the loop so the "0" entry, labelled from the AllCustomers resource, is
            // always the first item.
            ddl.Items.Add(new ListItem()
            {
                Value = "0",
                Text = (string)GetLocalResourceObject("AllCustomers")
            });

            foreach (Organization org in orgs)
            {
                // Each organization costs one extra service call, so n organizations make n + 1
                // calls per bind.
                OrganizationO365Settings organizationO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(org.Id);

                if (!organizationO365Settings.TenantId.HasValue)
                {
                    continue;
                }

                if (organizationO365Settings.OrganizationAzureSettings?.SubscriptionId != null)
                {
                    ddl.Items.Add(new ListItem()
                    {
                        Value = org.Id.ToString(),
                        Text = org.Name
                    });
                }
            }
        }
    }
}
