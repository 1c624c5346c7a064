// Stand-in registration of the Zoom connector (see StandInSaaSConnector.cs): the Zoom cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.Zoom.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddZoomConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("zoom", "Zoom"));
}
