// Stand-in registration of the DocuSign connector (see StandInSaaSConnector.cs): the DocuSign cloud API cannot be reached here.
using TalleRex.Connectors.Base;

namespace TalleRex.Connectors.DocuSign.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddDocuSignConnector(this IServiceCollection services) =>
        services.AddSingleton<ISaaSConnector>(new StandInSaaSConnector("docusign", "DocuSign"));
}
