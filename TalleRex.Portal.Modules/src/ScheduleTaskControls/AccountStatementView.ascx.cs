/*
 * Edits the admin-notification settings of a scheduled task with a checkbox bound to
 * NOTIFY_ON_ADMIN and a text box bound to ADMIN_EMAIL_ADDRESSES_TO_NOTIFY. SetParameters loads
 * both controls from the stored parameters, and GetParameters returns them in the same order.
 */
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class AccountStatementView : EmptyView
    {
        #region vars
        /// <summary>
        /// SetParameters and GetParameters both use these ids, so renaming one breaks the round
        /// trip of a saved task.
        /// </summary>
        static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
        static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";
        #endregion

        #region public

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            this.SetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            this.SetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var param1 = GetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            var param2 = GetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
            return new[] { param1, param2 };
        }
        #endregion
    }
}
