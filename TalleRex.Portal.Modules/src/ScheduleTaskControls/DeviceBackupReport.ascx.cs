/*
 * Edits the parameters of a device backup report task: a creation date and a days count, plus an
 * OBJECT_ID that is always sent empty. SetParameters fills the two text boxes, and GetParameters
 * rewrites the date before returning it.
 */
namespace TalleRex.Portal.ScheduleTaskControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using TalleRex.EnterpriseServer;
    using TalleRex.Portal.UserControls.ScheduleTaskView;

    public partial class DeviceBackupReport : EmptyView
    {
        #region vars
        public const string CreationDate = "CREATION_DATE";
        public const string DaysCount = "DAYS_COUNT";
        public const string ObjectId = "OBJECT_ID";
        #endregion

        #region page handling
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion

        #region Public methods
        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);

            this.SetParameter(txtDate, CreationDate);
            this.SetParameter(txtDaysCount, DaysCount);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            return new ScheduleTaskParameterInfo[] { 
                new ScheduleTaskParameterInfo()
                {
                    // The entered date becomes the last second of that day: a day D at any time
                    // drops to D 00:00 through .Date, AddDays(1) gives the next midnight, and
                    // AddSeconds(-1) gives D 23:59:59, formatted with ToString. An empty box gives
                    // a null value, and text DateTime.Parse rejects throws.
                    ParameterId = CreationDate, 
                    ParameterValue = !string.IsNullOrEmpty(txtDate.Text) ? DateTime.Parse(txtDate.Text).Date.AddDays(1).AddSeconds(-1).ToString() : null
                },
                GetParameter(txtDaysCount, DaysCount),
                new ScheduleTaskParameterInfo() {ParameterId = ObjectId, ParameterValue = ""}
            };
        }
        #endregion
    }
}
