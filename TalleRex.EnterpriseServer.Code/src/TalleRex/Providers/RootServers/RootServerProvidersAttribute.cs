using System;

namespace TalleRex.Providers.RootServers
{
    /// <summary>
    /// Specify all dedicated server providers that are contained in an assembly
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class RootServerProvidersAttribute : Attribute
    {
        /// <summary>
        /// An array of all dedicated server providers inside a specified assembly
        /// </summary>
        public Type[] Providers;
        /// <summary>
        /// The array is stored as given. With no arguments it is empty rather than null, and
        /// several attributes may each list providers.
        /// </summary>
        public RootServerProvidersAttribute(params Type[] providers)
        {
            Providers = providers;
        }
    }
}
