/*
 * Server reply listing commands for the agent to run. IsSuccess is true whenever Error is null or
 * empty, whatever ResultCode holds.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class AgentResult
    {
        public AgentCommand[] CommandsToExecute { get; set; }

        public int ResultCode { get; set; }

        public string Error { get; set; }

        public bool IsSuccess => string.IsNullOrEmpty(Error);
    }
}
