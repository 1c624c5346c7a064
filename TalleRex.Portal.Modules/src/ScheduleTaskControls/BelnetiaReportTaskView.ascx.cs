/*
 * Holds the EMAIL parameter of a scheduled task in one text box. SetParameters fills txtEmail from
 * the stored parameters after the base call, and GetParameters returns a one-element array holding
 * its value.
 */
using System;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class BelnetiaReportTaskView : EmptyView
    {
        private readonly string EMAIL = "EMAIL";
        private readonly string SUBJECT = "SUBJECT";
        private readonly string ADDITIONAL_TEXT = "ADDITIONAL_TEXT";

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            this.SetParameter(txtEmail, EMAIL);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var emailParameter = GetParameter(txtEmail, EMAIL);

            return new[] { emailParameter };
        }
    }
}
