/*
 * Empty class that marks this namespace and has no members.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus
{
    class NamespaceDoc
    {
    }
}
