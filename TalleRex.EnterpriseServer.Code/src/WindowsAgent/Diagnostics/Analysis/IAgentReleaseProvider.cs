namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>The current agent release, which a diagnosis compares a device's agent version with (AgentReleaseProvider).</summary>
    public interface IAgentReleaseProvider
    {
        AgentReleaseLookup GetCurrentRelease();
    }
}
