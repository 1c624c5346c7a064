/*
 * Publishes web content embedded as manifest resources in loaded assemblies through
 * DictionaryVirtualPathProvider. Init subscribes to AppDomain.AssemblyLoad and then scans the
 * assemblies already loaded, and LoadAssembly handles each assembly once. It picks resource names
 * with a vfile, vfilez or vfile7z prefix, derives an app-relative path and a compression from
 * each, and passes them to AddFile. AddFile creates a ResourceVirtualFile and registers it unless
 * the path is taken. ASMX services also get alias paths under AspNet and WCF folders.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Management;
using System.Web.Routing;
using System.Web.Services;
using System.Web.Services.Protocols;
using TalleRex.Extensions;
using TalleRex.Core;
using TalleRex.Core.Web.WCF;
using Microsoft.CSharp;
using System.Web.UI;
using Microsoft.Web.Infrastructure.DynamicModuleHelper;
using TalleRex;

namespace TalleRex.Core.Web
{
    public class VirtualFiles
    {
        private const bool SavePagesToDiskInMono = false; // OBSOLETE
      
        public static readonly string[] StandardVirtualPaths = 
        {
            "app_browsers", "app_themes", "typescript", "javascript", "js", "scripts", 
            "images"
        };

        public static readonly string[] StandardFiles = 
        {
          ".asmx", ".aspx", ".ascx", ".svc", ".js", ".ts", ".json", ".config", "favicon.ico", ".png", ".jpg", ".svg", ".svgz"
        };

        private const string StandardVirtualPath = "app_virtual";
        public static readonly List<string> VirtualPaths = new List<string>(StandardVirtualPaths);

        #region Embedded Resources

        public static void AddFile(string path, string key, DictionaryVirtualPathProvider provider, Assembly a, ResourceSet set, CompressionAlgorithms zipped = CompressionAlgorithms.Uncompressed, bool changeToWCFService = false)
        {
            // Any exception while registering is caught and discarded, so the caller never sees a
            // failure for a single resource.
            try
            {
              // On a Mono server the ServerInfo service from this assembly is dropped, and the
              // Mono variant from TalleRex.Server is registered under the ServerInfo name, so the
              // standard URL serves it.
              if ( Runtime.IsMono && Server.IsServer ) {
                if ( a.GetName().Name == "TalleRex.Core.Web" ) {
                  if ( path.EndsWith("/ServerInfo.asmx") || path.EndsWith("/ServerInfo.svc") )
                    return;
                }
                if ( a.GetName().Name == "TalleRex.Server" ) {
                  if ( path.EndsWith("/ServerInfoMono.asmx") || path.EndsWith("/ServerInfoMono.svc") )
                    path = path.Replace("/ServerInfoMono.", "/ServerInfo.");
                }
              }
              Paths.AppRelative(path);
              path = Paths.Absolute(path);
              // The first registration of a path wins; later assemblies or alias passes that map
              // to the same path are ignored.
              if ( DictionaryVirtualPathProvider.Current.FilesAndDirectories.Contains(path) )
                return;
              var rpath = new ResourceVirtualFile(path, provider, a, set, key, zipped, changeToWCFService); // virtual path is local and complete 
              // web.config resources are written out with their decoded content through
              // Files.SaveWithPath instead of being added to the provider.
              if ( path.EndsWith("/web.config", StringComparison.OrdinalIgnoreCase) )
                Files.SaveWithPath(path, rpath.Open());
              else 
              DictionaryVirtualPathProvider.Current.Add(rpath);
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Invoke event handler to be called when a new AppDomain assembly is loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void AssemblyLoaded(object sender, AssemblyLoadEventArgs args)
        {
            LoadAssembly(args.LoadedAssembly);
        }

        /// <summary>
        /// Get the domain resource zipping algorithm
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns></returns>
        private static CompressionAlgorithms Algorithm(string resource)
        {
          if (resource.StartsWith(ResourceVirtualFile.VirtualResourceContentPrefix))
          {
              return CompressionAlgorithms.Uncompressed;
          }
          if (resource.StartsWith(ResourceVirtualFile.VirtualResourceContentZipPrefix))
          {
              return CompressionAlgorithms.Deflate;
          }
          if (resource.StartsWith(ResourceVirtualFile.VirtualResourceContent7ZipPrefix))
          {
              return CompressionAlgorithms.Lzma;
          }
          return CompressionAlgorithms.Uncompressed;
        }

        /// <summary>
        ///   Checks if the resource starts with a virtual path prefix.
        /// </summary>
        /// <param name = "resource">The resource.</param>
        /// <returns></returns>
        private static bool IsVirtualFile(string resource)
        {
            return (resource.StartsWith(ResourceVirtualFile.VirtualResourceContentPrefix)) ||
                   (resource.StartsWith(ResourceVirtualFile.VirtualResourceContentZipPrefix)) ||
                   (resource.StartsWith(ResourceVirtualFile.VirtualResourceContent7ZipPrefix));
        }

        /// <summary>
        /// Keeps an assembly from being processed twice when Init enumerates it and AssemblyLoad
        /// also reports it; access is locked because loads can be reported on different threads.
        /// </summary>
        private static HashSet<Assembly> LoadedAssemblies = new HashSet<Assembly>();

        public static void LoadAssembly(Assembly a)
        {
          try
          {
            if ( a.IsDynamic )
              return;

            lock (LoadedAssemblies) 
            { 
              if ( LoadedAssemblies.Contains(a) )
                return; 
              LoadedAssemblies.Add(a);
            }

            const string root = "~/";
            DictionaryVirtualPathProvider provider = DictionaryVirtualPathProvider.Current;
          
            string[] res = a.GetManifestResourceNames();
            string[] files = res.Where(res2 => IsVirtualFile(res2)).ToArray();
            if ( !files.Any() )
                return;
              // key:         vfile://BRILALIN.MainWeb.aspx
              // file (path): "/MainWeb.aspx"
            foreach ( string resource in files ) {
              AddFile(root + resource.After("://").Replace('\\', '/'), resource, provider, a, null, Algorithm(resource));
            }

            string[] asmx_files = files.Where(file => file.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase) ||
                                        file.EndsWith(".svc", StringComparison.OrdinalIgnoreCase)).ToArray();
            if ( !asmx_files.Any(file => Regex.IsMatch(file, @"/AspNet/([^/]*).asmx$", RegexOptions.IgnoreCase)) ) {                            
              foreach ( string resource in asmx_files ) {
                AddFile(root + Regex.Replace(resource.After("://").Replace('\\', '/'), @"(/|^)([^/]*).asmx$", @"${1}AspNet/${2}.asmx",  RegexOptions.IgnoreCase), resource, provider, a, null, Algorithm(resource));
              }
            }
            // With no .svc resources, each .asmx also appears as a WCF endpoint such as
            // "~/Services/WCF/Foo.svc". changeToWCFService makes ResourceVirtualFile.Open rewrite
            // its WebService directive into a ServiceHost one.
            if ( !asmx_files.Any(file => file.EndsWith(".svc", StringComparison.OrdinalIgnoreCase)) ) {                            
              foreach ( string resource in asmx_files ) {
                AddFile(root + Regex.Replace(resource.After("://").Replace('\\', '/'), @"(/|^)([^/]*).asmx$", @"${1}WCF/${2}.svc",  RegexOptions.IgnoreCase), resource, provider, a, null, Algorithm(resource), true);
              }
            }
          }
          catch ( Exception )
          {
          }
        }
                    
        public static void Init()
        {
          HandlerUtils.Init();
          
          RedirectingVirtualPathProvider.Init();
          
          // Subscribing before enumerating leaves no gap for a newly loaded assembly;
          // LoadedAssemblies absorbs the overlap.
          AppDomain.CurrentDomain.AssemblyLoad += (dom, args) => 
          {
            AssemblyLoaded(dom, args);
          };
          // enumerate all already loaded assemblies
          foreach ( Assembly a in AppDomain.CurrentDomain.GetAssemblies() )
            LoadAssembly(a);

          DynamicModuleUtility.RegisterModule(typeof(VirtualPathRewriteDefault));
        }
        #endregion

    }
}
