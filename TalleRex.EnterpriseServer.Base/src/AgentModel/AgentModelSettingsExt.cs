/*
 * Adds a description, an endpoint list, reasoning options and a provider to AgentModelSettings,
 * and holds data only.
 */
using System;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.AgentModel;

public class AgentModelSettingsExt : AgentModelSettings
{
    public string Description { get; set; }

    /// <summary>
    /// Defaults to an empty array rather than null.
    /// </summary>
    public AgentModelEndpoint[] AgentModelEndpoints { get; set; } = Array.Empty<AgentModelEndpoint>();

    public bool IsReasoning { get; set; }

    public AgentModelReasoningLevel? ReasoningLevel { get; set; }

    public AgentModelProvider Provider { get; set; }
}
