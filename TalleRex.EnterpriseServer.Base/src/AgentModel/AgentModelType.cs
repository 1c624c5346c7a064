/*
 * Enumerations for model kind, reasoning level and model provider, each with explicit values
 * starting at zero.
 */
namespace TalleRex.EnterpriseServer.Base.AgentModel;

public enum AgentModelType
{
    Completion = 0,
    Embedding = 1
}

public enum AgentModelReasoningLevel
{
    Low = 0,
    Medium = 1,
    High = 2
}

public enum AgentModelProvider
{
    AzureOpenAI = 0,
    Anthropic = 1
}
