// Stand-in registration of the Adobe connector (see StandInSaaSConnector.cs): the Adobe cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Adobe.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAdobeConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("adobe", "Adobe"));
}
