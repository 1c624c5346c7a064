using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer.Code.Common
{
    /// <summary>
    /// Builds an object of a type named at run time (a scheduler task's TaskType) with its
    /// constructor's services taken from the provider.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// typeName is assembly-qualified, or a full name looked up in the loaded assemblies.
        /// </summary>
        public static object CreateInstance(this IServiceProvider serviceProvider, string typeName)
        {
            Type type = Type.GetType(typeName)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("Type not found: " + typeName);
            return ActivatorUtilities.CreateInstance(serviceProvider, type);
        }
    }
}
