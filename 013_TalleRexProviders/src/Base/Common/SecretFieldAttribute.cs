using System;

namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// Marks a member that holds a secret (a password, a key), so that logs and API answers mask
    /// its value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class SecretFieldAttribute : Attribute
    {
    }
}
