/*
 * Edits the stored parameters of a scheduled task: whether administrators are notified, which
 * customer it applies to and the email addresses to notify. Page_Init fills the customer dropdown.
 * SetParameters loads the stored id into the txtCustomerItemId text box and can preselect it in
 * the dropdown only if that id is already listed, so it depends on the list being bound first.
 * GetParameters reads the customer id back from the dropdown, so a stored id that is not listed is
 * replaced by the dropdown's current value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class AzureBudgetExceedView : TalleRex.Portal.UserControls.ScheduleTaskView.EmptyView
    {

        /// <summary>
        /// Parameter ids shared by SetParameters and GetParameters; both sides must use the same
        /// keys for a saved value to be found again on load.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";


        protected void Page_Load(object sender, EventArgs e) { }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Binding here fills the dropdown early in the page life cycle, so SetParameters can
            // look up the stored id among its items.
            ddlCustomerItemId.DataBind();

        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            this.SetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            this.SetParameter(txtCustomerItemId, CUSTOMER_ITEM_ID);
            this.SetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
            // SelectedValue is set only when the stored id is among the listed items.
            if (ddlCustomerItemId.Items.FindByValue(txtCustomerItemId.Text) != null)
                ddlCustomerItemId.SelectedValue = txtCustomerItemId.Text;
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var parentOnAdmin = this.GetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            // The customer id is taken from the dropdown, not from txtCustomerItemId, so the
            // current selection is what gets saved.
            var parentCustomer = this.GetParameter(ddlCustomerItemId, CUSTOMER_ITEM_ID);
            var parentUser = this.GetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);

            return new[]
        {
            parentOnAdmin,
            parentCustomer,
            parentUser
        };
        }

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (TalleRex.Portal.SkinControls.BootstrapDropDownList)sender;
            // Each organization of the current space costs one more settings call below, so the
            // work grows with the number of organizations.
            var organizations = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);
            
            // The first item, value "0", stands for all customers; organization items follow in
            // the order the service returns them.
            ddl.Items.Add(new ListItem() { Value = "0", Text = (string)GetLocalResourceObject("AllCustomers") });
            foreach (var organization in organizations)
            {
                var settings = ES.Services.Organizations.GetOrganizationO365Settings(organization.Id);
                // An organization is listed only when its settings have both a tenant id and an
                // Azure subscription id; a null OrganizationAzureSettings counts as no
                // subscription through the ?. operator.
                if (settings.TenantId != null)
                {
                    if (settings.OrganizationAzureSettings?.SubscriptionId != null)
                    {
                        ddl.Items.Add(new ListItem() { Value = organization.Id.ToString(), Text = organization.Name});
                    }
                }
            }
            
        }
    }
}
