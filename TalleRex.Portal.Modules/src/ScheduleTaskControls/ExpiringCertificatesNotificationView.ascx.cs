/*
 * Settings form with one value, held as text in a box and stored under the key DAYS_BEFORE.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class ExpiringCertificatesNotificationView : EmptyView
    {
        private static readonly string DaysBeforeParameter = "DAYS_BEFORE";

        protected Label lblDayBefore;
        protected TextBox txtDaysBefore;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            // The text is loaded and saved as entered; nothing in this class parses it as a number
            // or checks its range.
            SetParameter(txtDaysBefore, DaysBeforeParameter);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var param = GetParameter(txtDaysBefore, DaysBeforeParameter);

            return new[]
            {
                param
            };
        }
    }
}
