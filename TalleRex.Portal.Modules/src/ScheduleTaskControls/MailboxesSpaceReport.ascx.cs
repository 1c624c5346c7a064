/*
 * Settings form for a mailbox space report with an address to notify, a usage threshold and a
 * check box for including all mailboxes. Each value is loaded and saved under its own key. A
 * compare validator is declared for the threshold box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class MailboxesSpaceReport : EmptyView
    {
        protected Label lblEmailToNotify;
        protected TextBox txtEmailToNotify;
        protected SimpleCheckBox cbIncludeAllMailboxes;
        protected Label lblUsageTreshold;
        protected TextBox txtUsageTreshold;
        protected CompareValidator valUsageTreshold;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            ScheduleTaskParameterInfo paramEmailParameter =
                GetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");

            // The threshold is saved as the raw text of the box; this class does no numeric
            // conversion and relies on no check of its own.
            ScheduleTaskParameterInfo paramUsageTreshold =
                GetParameter(txtUsageTreshold, "USAGE_THRESHOLD");

            ScheduleTaskParameterInfo paramIncludeAllMailboxes =
                GetParameter(cbIncludeAllMailboxes, "INCLUDE_ALL_MAILBOXES");

            // The array order is email, threshold, flag, which matches the order SetParameters
            // loads them.
            return new[]
            {
                paramEmailParameter, paramUsageTreshold,
                paramIncludeAllMailboxes
            };
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            SetParameter(txtEmailToNotify, "EMAIL_ADDRESS_TO_NOTIFY");
            SetParameter(txtUsageTreshold, "USAGE_THRESHOLD");
            SetParameter(cbIncludeAllMailboxes, "INCLUDE_ALL_MAILBOXES");
        }
    }
}
