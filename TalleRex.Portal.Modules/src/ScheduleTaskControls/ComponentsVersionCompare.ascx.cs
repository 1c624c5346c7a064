/*
 * Settings form holding a mail sender address, subject and body. Each value is kept in its own
 * text box and loaded or saved under its own parameter name. The sender box has a
 * regular-expression validator declared with it.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class ComponentsVersionCompare : EmptyView
    {
        private static readonly string MailFromParameter = "MAIL_FROM";
        private static readonly string MailSubjectParameter = "MAIL_SUBJECT";
        private static readonly string MailBodyParameter = "MAIL_BODY";

        protected Label lblMailFrom;
        protected TextBox txtMailFrom;
        protected RegularExpressionValidator mailFromRegExValidator;
        protected Label lblMailSubject;
        protected TextBox txtMailSubject;
        protected Label lblMailBody;
        protected TextBox txtMailBody;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtMailFrom, MailFromParameter);
            SetParameter(txtMailSubject, MailSubjectParameter);
            SetParameter(txtMailBody, MailBodyParameter);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            // The array order here, sender then subject then body, matches the order SetParameters
            // fills the boxes.
            var paramMailFrom = GetParameter(txtMailFrom, MailFromParameter);
            var paramMailSubject = GetParameter(txtMailSubject, MailSubjectParameter);
            var paramMailBody = GetParameter(txtMailBody, MailBodyParameter);

            return new[] { paramMailFrom, paramMailSubject, paramMailBody };
        }

        /// <summary>
        /// Overrides the base property to return true for this view; what the value changes is
        /// decided by the code that reads it on the base view.
        /// </summary>
        public override bool AllowSetParrametersForNewSchedule
        {
            get { return true; }
        }
    }
}
