/*
 * Has no properties, so an instance conveys nothing beyond its type.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
	public class ForceVeeamSyncCommand
	{
	}
}
