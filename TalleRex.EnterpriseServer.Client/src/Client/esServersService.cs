using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Client;

public partial class esServers : ServiceProxy
{
    /// <summary>
    /// Gets a PAM shadow group associations for a service.
    /// </summary>
    /// <param name="serviceId">The service identifier.</param>
    /// <returns>An array of service PAM shadow group associations.</returns>
    public async Task<ServicePAMShadowGroup[]> GetServicePAMShadowGroupsAsync(int serviceId)
    {
        // The bare serviceId is posted as the whole body, not wrapped in an object, so the
        // endpoint must bind an int from the raw body. Wrapping it would change the wire shape.
        var response = await SendPostRequestAsync<ServicePAMShadowGroup[], object>(EnviromentHelper.GetUri("esServers/GetServicePAMShadowGroups"), serviceId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Updates PAM shadow group associations for a service.
    /// </summary>
    /// <param name="serviceId">The service identifier.</param>
    /// <param name="shadowGroups">The shadow group associations.</param>
    public void UpdateServicePAMShadowGroups(int serviceId, ServicePAMShadowGroup[] shadowGroups)
    {
        // RunSync blocks the calling thread until the request finishes. The blocking and async
        // forms must send the same URI and body so both reach the same endpoint the same way.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esServers/UpdateServicePAMShadowGroups"), new
        {
            serviceId,
            shadowGroups
        }));
        // This call returns no data, so a failed response is the only signal the caller gets.
        // Dropping this check would let a failed update pass silently.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Updates PAM shadow group associations for a service.
    /// </summary>
    /// <param name="serviceId">The service identifier.</param>
    /// <param name="shadowGroups">The shadow group associations.</param>
    public async Task UpdateServicePAMShadowGroupsAsync(int serviceId, ServicePAMShadowGroup[] shadowGroups)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esServers/UpdateServicePAMShadowGroups"), new
        {
            serviceId,
            shadowGroups
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Finds hosted organization PAM service with shadow group association.
    /// </summary>
    /// <param name="domainName">The domain name.</param>
    /// <returns>The hosted organization PAM service with shadow group association.</returns>
    public PAMServiceModel FindHostedOrgPAMServiceWithGroups(string domainName)
    {
        // The domain name is posted as a bare string body, so the endpoint must bind it from the
        // raw body rather than from a named field.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PAMServiceModel, object>(EnviromentHelper.GetUri("esServers/FindHostedOrgPAMServiceWithGroups"), domainName));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        // Data is returned as the client received it. This method does not turn a missing service
        // into an exception.
        return response.Data;
    }

    /// <summary>
    /// Finds hosted organization PAM service with shadow group association.
    /// </summary>
    /// <param name="domainName">The domain name.</param>
    /// <returns>The hosted organization PAM service with shadow group association.</returns>
    public async Task<PAMServiceModel> FindHostedOrgPAMServiceWithGroupsAsync(string domainName)
    {
        var response = await SendPostRequestAsync<PAMServiceModel, object>(EnviromentHelper.GetUri("esServers/FindHostedOrgPAMServiceWithGroups"), domainName);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Gets domains widget information.
    /// </summary>
    /// <param name="packageId">The server package identifier.</param>
    /// <returns>The domains widget information.</returns>
    public DomainsWidgetInfo GetDomainsWidgetInfo(int packageId)
    {
        // Like the other calls, the package id is posted as a bare int body.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainsWidgetInfo, object>(EnviromentHelper.GetUri("esServers/GetDomainsWidgetInfo"), packageId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Gets domains widget information.
    /// </summary>
    /// <param name="packageId">The server package identifier.</param>
    /// <returns>The domains widget information.</returns>
    public async Task<DomainsWidgetInfo> GetDomainsWidgetInfoAsync(int packageId)
    {
        // Keep this URI and body in step with GetDomainsWidgetInfo so the blocking and async
        // callers get the same figures.
        var response = await SendPostRequestAsync<DomainsWidgetInfo, object>(EnviromentHelper.GetUri("esServers/GetDomainsWidgetInfo"), packageId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }
}
