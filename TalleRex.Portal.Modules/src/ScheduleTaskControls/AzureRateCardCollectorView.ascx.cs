/*
 * Edits the settings of a scheduled Azure rate card collection: the addresses to notify and
 * whether to send a notice on failure and on success. SetParameters copies the three saved values
 * into their controls, and GetParameters reads them back under the same keys. The view makes no
 * service calls and binds no lists.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureRateCardCollectorView : EmptyView
    {
        /// <summary>
        /// Each control is loaded from and saved under one of these keys, so both methods must use
        /// the same constants.
        /// </summary>
        private static readonly string EMAIL_ADDRESSES_TO_NOTIFY = "EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
        private static readonly string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";

        #region protected controls
        protected Label lblEmail;
        protected TextBox txtEmail;
        protected Label lblNotifyOnFail;
        protected CheckBox chkNotifyOnFail;
        protected Label lblNotifyOnSuccess;
        protected CheckBox chkNotifyOnSuccess;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void Page_Init(object sender, EventArgs e)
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
            var notifyOnFailParameter = GetParameter(chkNotifyOnFail, NOTIFY_ON_FAIL);
            var notifyOnSuccessParameter = GetParameter(chkNotifyOnSuccess, NOTIFY_ON_SUCCESS);
            var emailAddressesParreamer = GetParameter(txtEmail, EMAIL_ADDRESSES_TO_NOTIFY);

            // Returned in a fixed order: fail flag, success flag, then addresses.
            return new ScheduleTaskParameterInfo[]
                {
                    notifyOnFailParameter,
                    notifyOnSuccessParameter,
                    emailAddressesParreamer
                };
        }
    }
}
