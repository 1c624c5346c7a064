/*
 * Edits the single setting of a scheduled Azure system-wide limit warning, the admin addresses to
 * notify: SetParameters loads it into one text box and GetParameters returns it as a one-item
 * array.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureSystemwideLimitWarningView : EmptyView
    {
        /// <summary>
        /// Key under which the addresses are both loaded and saved.
        /// </summary>
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";

        #region protected controls
        protected Label lblEmails;
        protected TextBox txtEmails;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var adminEmailsParreamer = GetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);

            return new ScheduleTaskParameterInfo[]
                    {
                        adminEmailsParreamer
                    };
        }
    }
}
