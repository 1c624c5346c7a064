// Stand-in registration of the Keeper connector (see StandInSaaSConnector.cs): the Keeper cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Keeper.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddKeeperConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("keeper", "Keeper"));
}
