using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TalleRex.Core
{
    /// <summary>
    /// Loads the program's assemblies that are found at run time rather than referenced (the
    /// providers in the application's bin folder), so that their controllers and services are
    /// found too.
    /// </summary>
    public static class AssemblyLoader
    {
        private static readonly object Lock = new object();
        private static readonly List<Assembly> loaded = new List<Assembly>();
        private static bool initialized;

        /// <summary>The assemblies this loader loaded or resolved.</summary>
        public static IEnumerable<Assembly> Loaded
        {
            get { lock (Lock) return loaded.ToArray(); }
        }

        /// <summary>
        /// Once per process: assemblies the runtime cannot find are looked for in the application's
        /// folder and its bin folder.
        /// </summary>
        public static void Init()
        {
            lock (Lock)
            {
                if (initialized) return;
                initialized = true;
            }
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => Resolve(new AssemblyName(args.Name).Name);
        }

        private static Assembly Resolve(string name)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            var file = new[] { Path.Combine(root, name + ".dll"), Path.Combine(root, "bin", name + ".dll") }.FirstOrDefault(File.Exists);
            return file == null ? null : Add(Assembly.LoadFrom(file));
        }

        private static Assembly Add(Assembly assembly)
        {
            lock (Lock)
                if (!loaded.Contains(assembly)) loaded.Add(assembly);
            return assembly;
        }

        /// <summary>
        /// Loads an assembly by name. When silent, a missing one gives null (the caller then finds
        /// its pages missing); otherwise it throws.
        /// </summary>
        public static Assembly Load(string name, bool silent = false)
        {
            Init();
            try
            {
                return Add(Assembly.Load(name));
            }
            catch (Exception) when (silent)
            {
                return null;
            }
        }
    }
}
