/*
 * Extends Web API's assembly list with each assembly AssemblyLoader has loaded that the default
 * resolver did not return, so controllers in them are found; Except filters out duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Web.Http.Dispatcher;
using TalleRex;
using TalleRex.Core;

namespace TalleRex.Core.Web
{
    /// <summary>
    /// Loads all controllers and services from dynamic assemblies as well
    /// </summary>
    public class WebApiAssemblyResolver : DefaultAssembliesResolver
    {
        public override ICollection<Assembly> GetAssemblies()
        {
            var original = base.GetAssemblies();
            var toAdd = AssemblyLoader.Loaded.Except(original);
            foreach (var assembly in toAdd)
                original.Add(assembly);
            return original;
        }
    }
}
