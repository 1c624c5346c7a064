// Stand-in registration of the Google connector (see StandInSaaSConnector.cs): the Google cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Google.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddGoogleConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("google", "Google"));
}
