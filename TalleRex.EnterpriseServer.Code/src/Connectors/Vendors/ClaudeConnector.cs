// Stand-in registration of the Claude connector (see StandInSaaSConnector.cs): the Claude cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Claude.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddClaudeConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("claude", "Claude"));
}
