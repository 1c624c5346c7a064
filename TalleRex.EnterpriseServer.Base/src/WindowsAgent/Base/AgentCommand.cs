/*
 * One command for the agent: an Id, a CommandType string, and its payload as serialized text.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public  class AgentCommand
    {
        public int Id { get; set; }

        public string CommandType { get; set; }

        public string SerializedContent { get; set; }
    }
}
