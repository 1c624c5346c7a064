/*
 * Declares an empty internal class named NamespaceDoc within the HealthCheck model namespace.
 */
namespace Belnetia.UnityAPI.SDK.Client.HealthCheck.Model
{
    class NamespaceDoc
    {
    }
}
