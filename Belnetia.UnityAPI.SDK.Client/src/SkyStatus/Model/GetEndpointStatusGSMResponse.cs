/*
 * Adds nothing to EndpointStatusResult and exists as its own named result type.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetEndpointStatusGSMResponse : EndpointStatusResult
    {
    }
}
