/*
 * Settings view with one value, the address to notify, loaded into and saved from a single text
 * box under the key EMAIL_ADDRESS_TO_NOTIFY.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureRemoveExpiredGuestUsersView : EmptyView
    {
        protected Label lblEmail;
        protected TextBox txtEmail;

        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            // The key appears as a literal here and again in GetParameters, and both must stay
            // identical for a saved address to show up in the box.
            SetParameter(txtEmail, "EMAIL_ADDRESS_TO_NOTIFY");
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var beforeDeleteEmail = GetParameter(txtEmail, "EMAIL_ADDRESS_TO_NOTIFY");
            return new[] { beforeDeleteEmail };
        }
    }
}
