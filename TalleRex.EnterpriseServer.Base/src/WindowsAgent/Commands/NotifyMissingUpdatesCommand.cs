/*
 * Carries one integer interval in hours, with no range check.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class NotifyMissingUpdatesCommand
	{
		public int IntervalHours { get; set; }
	}
}
