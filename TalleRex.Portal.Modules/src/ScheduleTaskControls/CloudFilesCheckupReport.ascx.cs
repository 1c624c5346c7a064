/*
 * Settings form for a report task. It holds an email address, a customer picked from a drop-down
 * of the current space's organizations, and a flag for a global report. Page_Init binds the
 * drop-down on every request, and the DataBinding handler below builds its items: a leading entry
 * valued 0, then one per organization id. SetParameters selects the saved id only if it is listed,
 * and GetParameters saves the drop-down's value, not the text box's.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class CloudFilesCheckupReport : EmptyView
    {
        private readonly string EMAIL = "EMAIL";
        private readonly string OrganizationItemId = "ORGANIZATION_ITEM_ID";
        private readonly string SendGlobalReport = "SEND_GLOBAL_REPORT";

        protected Label lblEmail;
        protected TextBox txtEmail;
        protected Label lblCustomer;
        protected TextBox txtCustomerItemId;
        protected BootstrapDropDownList ddlCustomerItemId;
        protected Label lblSendGlobalReport;
        protected SimpleCheckBox chkSendGlobalReport;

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

            SetParameter(txtEmail, EMAIL);

            // The text box only stages the saved id, and the drop-down selection is set from it
            // when the id matches an item value.
            SetParameter(txtCustomerItemId, OrganizationItemId);
            SetParameter(chkSendGlobalReport, SendGlobalReport);
            // An id that is not among the items leaves the drop-down on its current selection;
            // with no other selection made, that is the first entry, value 0.
            if (ddlCustomerItemId.Items.FindByValue(txtCustomerItemId.Text) != null)
                ddlCustomerItemId.SelectedValue = txtCustomerItemId.Text;
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var email = GetParameter(txtEmail, EMAIL);

            var customerItemId = GetParameter(ddlCustomerItemId, OrganizationItemId);
            var globalReport = GetParameter(chkSendGlobalReport, SendGlobalReport);

            return new[] { email, customerItemId, globalReport };
        }

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;

            // Organizations are requested from the enterprise server for the space id carried by
            // the request.
            Organization[] orgs = ES.Services.Organizations
                .GetOrganizations(PanelRequest.SpaceID, true);

            // The leading entry has value 0 and takes its text from the control's local resource
            // AllCustomers; it is added before the organizations, so it comes first.
            ddl.Items.Add(new ListItem
            {
                Value = "0",
                Text = (string)GetLocalResourceObject("AllCustomers")
            });

            foreach (Organization org in orgs)
            {
                ddl.Items.Add(new ListItem
                {
                    Value = org.Id.ToString(),
                    Text = org.Name
                });
            }
        }
    }
}
