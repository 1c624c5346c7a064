namespace TalleRex.EnterpriseServer.Base.AgentModel;

/// <summary>
/// The base settings of a user's AI model: which model, of which type, and whether it is the
/// user's default chat or default embedding model.
/// </summary>
public class AgentModelSettings
{
    public int Id { get; set; }

    public string Name { get; set; }

    public AgentModelType Type { get; set; }

    public bool IsDefault { get; set; }

    public bool IsDefaultEmbedding { get; set; }
}
