namespace TalleRex.Providers.Base.HostedSolution.SbrAgent
{
    /// <summary>
    /// Transport agent object for use in agent management methods.
    /// </summary>
    public class TransportAgent
    {
        /// <summary>
        /// Get/set the identity of the agent.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Whether the agent is enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The agent's priority level.
        /// </summary>
        public int Priority { get; set; }
    }
}
