using System.Runtime.CompilerServices;

namespace Belnetia.UnityAPI.SDK.Client
{
    /// <summary>
    /// Contains the main SDK Client class for accessing the Unity API SDK as well as extension methods for reaching
    /// specific API clients.
    /// </summary>
    [CompilerGenerated]
    class NamespaceDoc
    {
        
    }
}
