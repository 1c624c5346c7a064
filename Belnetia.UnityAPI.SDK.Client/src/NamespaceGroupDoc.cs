using System.Runtime.CompilerServices;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// Contains clients for using each of the different API endpoints.
    /// </summary>
    [CompilerGenerated]
    class NamespaceGroupDoc
    {
    }
}
