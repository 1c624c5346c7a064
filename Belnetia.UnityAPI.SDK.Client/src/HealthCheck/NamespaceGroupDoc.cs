/*
 * Declares an empty internal NamespaceGroupDoc class in the HealthCheck namespace, without
 * members.
 */
namespace Belnetia.UnityAPI.SDK.Client.HealthCheck
{
    class NamespaceGroupDoc
    {
    }
}
