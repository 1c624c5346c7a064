/*
 * Edits the one setting of a scheduled audit log cleanup, a number of days, held in a text box and
 * passed to and from the task under NumberOfDaysParam.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;


namespace TalleRex.Portal.ScheduleTaskControls
{
	public class CleanAuditLog : EmptyView
	{
		public const string NumberOfDaysParam = "NUMBER_OF_DAYS";

		protected Label lblNumberOfDays;
		protected TextBox txtNumberOfDays;


		protected void Page_Load(object sender, EventArgs e)
		{
			
		}


		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);
			SetParameter(txtNumberOfDays, NumberOfDaysParam);
		}


		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			// The text is saved as entered; no range or number check is done here.
			ScheduleTaskParameterInfo numberOfDaysParameter = GetParameter(txtNumberOfDays, NumberOfDaysParam);			

			return new [] { numberOfDaysParameter };
		}
	}
}
