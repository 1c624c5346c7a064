/*
 * Declares an empty, memberless class that occupies the Logging namespace.
 */
using System.Runtime.CompilerServices;

namespace Belnetia.UnityAPI.SDK.Logging
{
    [CompilerGenerated]
    class NamespaceDoc
    {
    }
}
