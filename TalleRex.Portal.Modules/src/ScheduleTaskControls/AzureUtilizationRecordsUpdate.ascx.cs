/*
 * Edits the settings of a scheduled Azure utilization records update: a number of days counted
 * from the current date, where to send notices, whether to notify on failure and on success, and
 * optionally whether to collect additional subscriptions. Page_Load shows the
 * additional-subscriptions row only when the Azure billing policy enables it. SetParameters uses
 * that row's visibility to decide whether to load the saved flag or to force it off. GetParameters
 * always returns all five values, so a hidden flag is saved as unchecked.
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
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class AzureUtilizationRecordsUpdate : EmptyView
    {
        private static readonly string NUMBER_OF_DAYS_FROM_CURRENT = "NUMBER_OF_DAYS_FROM_CURRENT";
        private static readonly string EMAIL_ADDRESSES_TO_NOTIFY = "EMAIL_ADDRESSES_TO_NOTIFY";
        private static readonly string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
        private static readonly string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";
        private static readonly string USE_ADDITIONAL_SUBSCRIPTIONS = "USE_ADDITIONAL_SUBSCRIPTIONS";

        #region protected controls
        protected Label lblDaysFromCurrent;
        protected TextBox txtDaysFromCurrent;
        protected Label lblEmail;
        protected TextBox txtEmail;
        protected Label lblNotifyOnFail;
        protected SimpleCheckBox chkNotifyOnFail;
        protected Label lblNotifyOnSuccess;
        protected SimpleCheckBox chkNotifyOnSuccess;
        protected HtmlGenericControl divCollectAdditionalSubscriptions;
        protected Label lblCollectAdditionalSubscriptions;
        protected SimpleCheckBox chkCollectAdditionalSubscriptions;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            var azureSettings = ES.Services.Users.GetUserSettings(1, "AzurePolicy");
            string[] billingPolicyValues = azureSettings.GetStringArray("AzureBillingPolicy", ';');
            // Field 9 of the policy toggles the row: a value with ten or more fields whose tenth
            // is "True" shows it, and fewer than ten fields hide it. A tenth field that bool.Parse
            // cannot read throws.
            if (billingPolicyValues.Length > 9 && bool.Parse(billingPolicyValues[9]))
            {
                divCollectAdditionalSubscriptions.Visible = true;
            }
            else
            {
                divCollectAdditionalSubscriptions.Visible = false;
            }
        }

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
            SetParameter(txtDaysFromCurrent, NUMBER_OF_DAYS_FROM_CURRENT);
            SetParameter(chkNotifyOnFail, NOTIFY_ON_FAIL);
            SetParameter(chkNotifyOnSuccess, NOTIFY_ON_SUCCESS);
            SetParameter(txtEmail, EMAIL_ADDRESSES_TO_NOTIFY);

            // Uses the row's Visible flag, which Page_Load sets from the billing policy, as the
            // switch; a hidden row means the flag is not offered and is forced off.
            if (divCollectAdditionalSubscriptions.Visible)
            {
                // Any exception while loading this one flag leaves it unchecked rather than
                // failing SetParameters.
                try
                {
                    SetParameter(chkCollectAdditionalSubscriptions, USE_ADDITIONAL_SUBSCRIPTIONS);
                }
                catch(Exception)
                {
                    chkCollectAdditionalSubscriptions.Checked = false;
                }
                
            }
            else
            {
                chkCollectAdditionalSubscriptions.Checked = false;
            }
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            var daysFromCurrentParameter = GetParameter(txtDaysFromCurrent, NUMBER_OF_DAYS_FROM_CURRENT);
            var notifyOnFailParameter = GetParameter(chkNotifyOnFail, NOTIFY_ON_FAIL);
            var notifyOnSuccessParameter = GetParameter(chkNotifyOnSuccess, NOTIFY_ON_SUCCESS);
            var emailAddressesParameter = GetParameter(txtEmail, EMAIL_ADDRESSES_TO_NOTIFY);
            // Read even when the row is hidden, in which case SetParameters has already unchecked
            // it.
            var useAdditionalSubscriptionsParameter = GetParameter(chkCollectAdditionalSubscriptions, USE_ADDITIONAL_SUBSCRIPTIONS);

            return new ScheduleTaskParameterInfo[]
                    {
                        daysFromCurrentParameter,
                        notifyOnFailParameter,
                        notifyOnSuccessParameter,
                        emailAddressesParameter,
                        useAdditionalSubscriptionsParameter
                    };
        }
    }
}
