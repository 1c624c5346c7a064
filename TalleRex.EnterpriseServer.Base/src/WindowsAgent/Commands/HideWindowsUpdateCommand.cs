/*
 * Names one update by its title string and carries nothing else.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
	public class HideWindowsUpdateCommand
	{
		public string UpdateTitle { get; set; }
	}
}
