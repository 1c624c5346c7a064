/*
 * Edits the admin-notification settings of a scheduled task and fills a customer drop-down.
 * SetParameters and GetParameters move the NOTIFY_ON_ADMIN checkbox and the
 * ADMIN_EMAIL_ADDRESSES_TO_NOTIFY text box to and from task parameters under matching ids.
 * ddlCustomerItemId_DataBinding lists an entry with value 0 and the localized AllCustomers text.
 * After it come the organizations for PanelRequest.SpaceID that have an O365 TenantId and an Azure
 * SubscriptionId.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class EcommerceCreditLimitExceedView : EmptyView
    {
        #region vars
        static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";
        #endregion

        #region pages handling

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion



        #region Public methods

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            this.SetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            this.SetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var param1 = GetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            var param2 = GetParameter(txtEmail, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
            return new[] { param1, param2 };
        }
        #endregion

        protected void ddlCustomerItemId_DataBinding(object sender, EventArgs e)
        {
            var control = (BootstrapDropDownList) sender;

            var crmOrganizations = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

            // Added before the loop, so this entry always comes first in the list.
            control.Items.Add(new ListItem { Value = "0", Text = (string)GetLocalResourceObject("AllCustomers") });

            // This makes one O365 settings call for each organization. An organization is skipped
            // if its TenantId is null or if it has no Azure settings or SubscriptionId.
            foreach (var org in crmOrganizations)
            {
                var orgO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(org.Id);

                if (orgO365Settings.TenantId != null)
                {
                    if (orgO365Settings.OrganizationAzureSettings?.SubscriptionId != null)
                    {
                        control.Items.Add(new ListItem(org.Name, org.Id.ToString()));
                    }
                }
            }
        }

    }
}
