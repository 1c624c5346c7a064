/*
 * Like GetEndpointStatusGSMResponse, an empty subclass of EndpointStatusResult under its own name.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetEndpointStatusResponse : EndpointStatusResult
    {
    }
}
