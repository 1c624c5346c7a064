/*
 * Assembly-level attribute listing provider types. AllowMultiple permits several uses, and the
 * params constructor stores whatever array it receives.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.RootServers
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class RootServerProvidersAttribute : Attribute
    {
        public Type[] Providers;

        public RootServerProvidersAttribute(params Type[] providers)
        {
            Providers = providers;
        }
    }
}
