/*
 * Settings form with one value, the address to notify, kept in a text box under the key
 * EMAIL_ADDRESS_TO_NOTIFY.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class GenerateMissingManagersView : EmptyView
    {
        protected Label lblEmailToNotify;
        protected TextBox txtEmailToNotify;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            // The key literal must stay identical to the one in SetParameters, or a saved address
            // will not be shown again.
            ScheduleTaskParameterInfo param =
                GetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");

            return new[]
            {
                param
            };
        }
    }
}
