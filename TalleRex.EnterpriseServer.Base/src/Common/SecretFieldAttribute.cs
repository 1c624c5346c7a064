using System;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Marks a provider ConnectionInfo member as a credential. The EnterpriseServer masks it on output and
    /// resolves <see cref="SecretMask.Value" /> against the stored record on input (see <see cref="SecretFields" />).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class SecretFieldAttribute : Attribute
    {
    }
}
