/*
 * Edits the one setting of a scheduled notification, the addresses to mail: SetParameters loads it
 * into a text box and GetParameters returns it as a one-item array.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls {
    public class MosMissingO365UserNotificationView : EmptyView {
        /// <summary>
        /// Key used both to load and to save the addresses.
        /// </summary>
        public const string EmailAddressesParam = "EMAIL_ADDRESSES_TO_NOTIFY";

        protected Label lblMailTo;
        protected TextBox txtMailTo;

        protected void Page_Load(object sender, EventArgs e) {

        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters) {
            base.SetParameters(parameters);
            SetParameter(txtMailTo, EmailAddressesParam);
        }

        public override ScheduleTaskParameterInfo[] GetParameters() {
            ScheduleTaskParameterInfo param = GetParameter(txtMailTo, EmailAddressesParam);

            return new[] { param };
        }
    }
}
