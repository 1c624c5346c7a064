/*
 * Settings form for a report task with an address to notify and a check box for including all IP
 * addresses. Each value is loaded and saved under its own key.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class LocationsIPAddressesReportTask : EmptyView
    {
        protected Label lblEmailToNotify;
        protected TextBox txtEmailToNotify;
        protected SimpleCheckBox cbIncludeAllIPAddresses;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            ScheduleTaskParameterInfo param =
                GetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");
            // The check box state is saved under INCLUDE_ALL_IP_ADDRESSES; SetParameters reads it
            // back under the same key.
            ScheduleTaskParameterInfo paramIncludeAllIPAddresses =
                GetParameter(cbIncludeAllIPAddresses, "INCLUDE_ALL_IP_ADDRESSES");

            return new[]
            {
                param, paramIncludeAllIPAddresses
            };
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");
            // The keys here must match those in GetParameters above, since the same pair of names
            // is used for loading and saving.
            SetParameter(cbIncludeAllIPAddresses, "INCLUDE_ALL_IP_ADDRESSES");
        }
    }
}
