/*
 * Edits the settings of a scheduled Azure budget warning: whether to notify admins, which customer
 * to cover and which admin addresses to mail. Page_Init binds the customer drop-down. Its
 * DataBinding handler lists an all-customers entry and then each organization returned for the
 * current space that has both an O365 tenant id and an Azure subscription id. SetParameters copies
 * saved values into the controls, passing the customer id through a text box before selecting it
 * in the drop-down. GetParameters reads the values back and takes the customer id from the
 * drop-down.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureBudgetWarningView : EmptyView
    {
        /// <summary>
        /// Parameter names under which each value is loaded and saved; SetParameters and
        /// GetParameters must use the same key for a given control.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        #region protected controls
        protected Label lblCustomer;
        protected TextBox txtCustomerItemId;
        protected BootstrapDropDownList ddlCustomerItemId;
        protected Label lblSendToAdmin;
        protected CheckBox chkSendToAdmin;
        protected Label lblEmail;
        protected TextBox txtEmail;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            ddlCustomerItemId.DataBind();
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            SetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            // The saved id is only selected if the drop-down holds an item with that value; an id
            // whose organization no longer qualifies leaves the selection unchanged.
            SetParameter(txtCustomerItemId, CUSTOMER_ITEM_ID);
            SetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
            if (ddlCustomerItemId.Items.FindByValue(txtCustomerItemId.Text) != null)
                ddlCustomerItemId.SelectedValue = txtCustomerItemId.Text;
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var chkSendToAdminParameter = GetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            // Read from the drop-down, so the stored value is either "0" for the all-customers
            // entry or an organization's numeric Id.
            var sendToOrganizationParameter = GetParameter(ddlCustomerItemId, CUSTOMER_ITEM_ID);
            var adminEmailsParreamer = GetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);

            return new ScheduleTaskParameterInfo[]
                    {
                        chkSendToAdminParameter,
                        sendToOrganizationParameter,
                        adminEmailsParreamer
                    };
        }

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;
            Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

            ddl.Items.Add(new ListItem()
            {
                Value = "0",
                Text = (string)GetLocalResourceObject("AllCustomers")
            });

            foreach (Organization org in orgs)
            {
                OrganizationO365Settings organizationO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(org.Id);

                if (!organizationO365Settings.TenantId.HasValue)
                {
                    continue;
                }

                // The null-conditional treats missing Azure settings like a missing subscription
                // id, so such organizations are not listed even when they have a tenant id.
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
