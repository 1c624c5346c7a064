/*
 * Pairs an AgentAccount with an array of AdSyncUser records for directory sync.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class AdSyncModel
    {
        public AgentAccount AgentAccount { get; set; }

        public AdSyncUser[] Users { get; set; }
    }
}
