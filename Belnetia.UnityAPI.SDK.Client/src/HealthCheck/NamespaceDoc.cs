/*
 * Declares an empty internal NamespaceDoc class in the HealthCheck namespace, without members.
 */
namespace Belnetia.UnityAPI.SDK.Client.HealthCheck
{
    class NamespaceDoc
    {
    }
}
