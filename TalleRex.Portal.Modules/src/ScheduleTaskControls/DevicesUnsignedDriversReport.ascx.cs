/*
 * Settings form for a report with an email address and an organization picked from a drop-down.
 * The list starts with "All Hosted Orgs" (value 0), followed by only those organizations of the
 * space that have a non-empty OrganizationId. Page_Init binds the list, and Page_Load empties the
 * staging text box. SetParameters copies the saved id through that box into the drop-down's
 * selection. GetParameters saves the drop-down's value.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class DevicesUnsignedDriversReport : EmptyView
    {
        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

        protected Label lblEmail;
        protected TextBox txtEmail;
        protected Label lblOrganizationId;
        protected TextBox txtOrganizationId;
        protected BootstrapDropDownList ddlOrganizationId;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The box is emptied on every request, so its text matters only between SetParameter
            // and the selection step; the saved id is read from the drop-down.
            txtOrganizationId.Text = "";
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            ddlOrganizationId.DataBind();
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            SetParameter(txtEmail, EMAIL);
            SetParameter(txtOrganizationId, ORGANIZATION_ID);
            // SelectedValue is set only when the saved id is one of the listed values.
            if (ddlOrganizationId.Items.FindByValue(txtOrganizationId.Text) != null)
                ddlOrganizationId.SelectedValue = txtOrganizationId.Text;
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var emailParam = GetParameter(txtEmail, EMAIL);
            var orgIdParam = GetParameter(ddlOrganizationId, ORGANIZATION_ID);

            return new[] { emailParam, orgIdParam };
        }

        protected void ddlOrganizationId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;

            // Organizations are requested for the space id carried by the request.
            Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);
            ddl.Items.Add(new ListItem
            {
                Value = "0",
                Text = "All Hosted Orgs"
            });
            foreach (Organization org in orgs)
                if (!string.IsNullOrEmpty(org.OrganizationId))
                    ddl.Items.Add(new ListItem
                    {
                        Value = org.Id.ToString(),
                        Text = org.Name
                    });
        }
    }
}
