/*
 * Settings form with one value, SELECTED_ITEM_ID, picked from a drop-down. The drop-down lists the
 * current space's organizations after a leading entry valued 0. Page_Init binds it on each request
 * so its items exist before SetParameters tries to select the saved id. GetParameters saves the
 * drop-down's value, so an id not in the list is saved as whichever item is selected.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class CustomersUsersOfficeRestoreView : EmptyView
    {
        protected Label lblCustomer;
        protected TextBox txtCustomerItemId;
        protected BootstrapDropDownList ddlCustomerItemId;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            ddlCustomerItemId.DataBind();
        }

        public override void SetParameters(
            ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            // The saved id goes through the text box into the drop-down selection when it
            // matches an item value.
            SetParameter(txtCustomerItemId, "SELECTED_ITEM_ID");
            if (ddlCustomerItemId.Items.FindByValue(txtCustomerItemId.Text) != null)
                ddlCustomerItemId.SelectedValue = txtCustomerItemId.Text;
        }

        /// <summary>
        /// The return type is written with its full namespace but must be the base method's return
        /// type for the override to compile, so it is the same type the other views return.
        /// </summary>
        public override EnterpriseServer
            .Base.Scheduling.ScheduleTaskParameterInfo[]
            GetParameters()
        {
            var param =
                GetParameter(ddlCustomerItemId, "SELECTED_ITEM_ID");

            return new[]
            {
                param
            };
        }

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var ddl = (BootstrapDropDownList)sender;

            Organization[] orgs = ES.Services.Organizations
                .GetOrganizations(PanelRequest.SpaceID, true);

            // The entry valued 0 is labelled from the local resource AllCustomers and precedes the
            // organizations, each of which is listed by its numeric Id.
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
