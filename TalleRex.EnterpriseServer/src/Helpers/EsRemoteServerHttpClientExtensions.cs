namespace TalleRex.EnterpriseServer.Helpers;

/// <summary>
/// Registers the named HttpClient "EsRemoteServerClient" that TalleRex.EnterpriseServer.Code's Proxy.ForUrl/ForServer/ForService
/// (and their ServiceProxyExtensions twins) take from IHttpClientFactory for every call to a managed server.
/// </summary>
public static class EsRemoteServerHttpClientExtensions
{
    public const string EsRemoteServerClientName = "EsRemoteServerClient";

    public static IServiceCollection AddEsRemoteServerHttpClient(this IServiceCollection services)
    {
        services.AddHttpClient(EsRemoteServerClientName);
        return services;
    }
}
