// Stand-in registration of the Slack connector (see StandInSaaSConnector.cs): the Slack cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Slack.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSlackConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("slack", "Slack"));
}
