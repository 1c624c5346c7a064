/*
 * Edits two parameters of a report task: the email addresses to notify and whether the schedule is
 * removed after it runs. SetParameters and GetParameters use the same literal ids, so changing one
 * side alone would stop the stored value from being reloaded.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class CustomersQuotasReportView : EmptyView
    {
        protected Label lblMailTo;
        protected TextBox txtMailTo;
        protected SimpleCheckBox cbRemoveScheduleAfterExecution;

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtMailTo, "EMAIL_ADDRESSES_TO_NOTIFY");
            // The cast passes the SimpleCheckBox to the CheckBox overload of SetParameter;
            // GetParameter below uses the same cast.
            SetParameter((CheckBox)cbRemoveScheduleAfterExecution, "REMOVE_SCHEDULE_AFTER_EXECUTION");
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            ScheduleTaskParameterInfo grp =
                GetParameter(txtMailTo, "EMAIL_ADDRESSES_TO_NOTIFY");

            ScheduleTaskParameterInfo rem =
                GetParameter((CheckBox)cbRemoveScheduleAfterExecution, "REMOVE_SCHEDULE_AFTER_EXECUTION");

            return new ScheduleTaskParameterInfo[]
			    {
                    grp,rem
                };
        }
    }
}
