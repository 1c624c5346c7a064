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
        /// <summary>
        /// The name of the bool property that asks to keep the stored secret when the incoming one
        /// is blank: UseExisting followed by the secret's name (Password, UseExistingPassword), as
        /// the models declare it. TalleRex.EnterpriseServer.Base's SecretFields looks the flag up by this name.
        /// </summary>
        public static string UseExistingName(string memberName)
        {
            return "UseExisting" + memberName;
        }
    }
}
