// Marker attributes that the service methods (ServerInfo.asmx.cs, its controller and client) carry and that
// ServiceProxy reads with GetCustomAttributes to choose a binding.
// Encrypted: the call needs an encrypting binding. SafeBindings: the call may use the safe (plain) bindings, as
// GetServerInfo does before any key is known. Cynedex10Compatible: the call keeps the first protocol version's
// bindings.
using System;

namespace TalleRex.Core.Web
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class EncryptedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class SafeBindingsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public class Cynedex10CompatibleAttribute : Attribute
    {
    }
}

namespace TalleRex.Core.Web.Http
{
    // The Web API verb and body markers as an .asmx service class states them for the controller made from it.

    [AttributeUsage(AttributeTargets.Method)]
    public class HttpPutAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Class)]
    public class FromBodyAttribute : Attribute
    {
    }
}

namespace TalleRex.Providers
{
    /// <summary>
    /// A member of an [AutoDataContract] class that is not sent (keys and local state of ServerConnectionInfoInstance).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class IgnoreMemberAttribute : Attribute
    {
    }
}
