/*
 * Declares one parameterless void Run method as the entry point of the task logic.
 */
namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
	public interface IReapplyGlobalSpamFilteringTaskLogic
	{
		void Run();
	}
}
