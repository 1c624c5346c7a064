/*
 * Settings form for a scheduled task. Two check boxes choose whether to notify on failure and on
 * success, and a text box holds the addresses to notify. SetParameters calls the base first and
 * then fills each control from the value saved under its key. GetParameters reads the same three
 * keys back into a new array.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzurePlanUtilizationRecordsUpdate : EmptyView
    {
        /// <summary>
        /// Each key string is used both to load and to save its value, so renaming one changes
        /// which stored parameter the control reads and writes.
        /// </summary>
        private static readonly string EMAIL_ADDRESSES_TO_NOTIFY = "EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
        private static readonly string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";

        protected Label lblEmail;
        protected TextBox txtEmail;
        protected Label lblNotifyOnFail;
        protected SimpleCheckBox chkNotifyOnFail;
        protected Label lblNotifyOnSuccess;
        protected SimpleCheckBox chkNotifyOnSuccess;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(chkNotifyOnFail, NOTIFY_ON_FAIL);
            SetParameter(chkNotifyOnSuccess, NOTIFY_ON_SUCCESS);

            SetParameter(txtEmail, EMAIL_ADDRESSES_TO_NOTIFY);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var sendOnFail = GetParameter(chkNotifyOnFail, NOTIFY_ON_FAIL);
            var sendOnSuccess = GetParameter(chkNotifyOnSuccess, NOTIFY_ON_SUCCESS);
            var emailAddresses = GetParameter(txtEmail, EMAIL_ADDRESSES_TO_NOTIFY);
            // The array order is fail flag, success flag, then addresses, which is not the order
            // SetParameters fills the controls.
            return new[] { sendOnFail, sendOnSuccess, emailAddresses };
        }
    }
}
