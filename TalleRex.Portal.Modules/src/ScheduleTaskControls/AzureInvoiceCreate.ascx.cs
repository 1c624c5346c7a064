/*
 * Edits two parameters of a scheduled task: a flag for notifying administrators and the addresses
 * to notify. SetParameters copies stored values into the checkbox and the text box, and
 * GetParameters reads them back under the same ids.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class AzureInvoiceCreateView : TalleRex.Portal.UserControls.ScheduleTaskView.EmptyView
    {
        private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";        
        private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            this.SetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            this.SetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);
        }

        /// <summary>
        /// Returns the notify flag first and the addresses second; no other parameter is collected.
        /// </summary>
        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var parentOnAdmin = this.GetParameter(chkSendToAdmin, NOTIFY_ON_ADMIN);
            var parentUser = this.GetParameter(txtEmails, ADMIN_EMAIL_ADDRESSES_TO_NOTIFY);

            return new[] { parentOnAdmin, parentUser };
        }

        
    }
}
