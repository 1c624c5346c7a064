// The virtual path provider that serves the files TalleRex.Core.Web's VirtualFiles registers from embedded resources
// (ResourceVirtualFile: the .asmx/.svc markup of the services), the base of RedirectingVirtualPathProvider.
// Paths it does not hold go on to the provider registered before it (the disk).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Caching;
using System.Web.Hosting;

namespace TalleRex.Core.Web
{
    public class DictionaryVirtualPathProvider : VirtualPathProvider
    {
        /// <summary>The provider set up last, which VirtualFiles adds the resource files to.</summary>
        public static DictionaryVirtualPathProvider Current { get; private set; }

        readonly Dictionary<string, DictionaryVirtualFile> files = new Dictionary<string, DictionaryVirtualFile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The absolute virtual paths of the files held and of the folders that hold them.</summary>
        public HashSet<string> FilesAndDirectories { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void Add(DictionaryVirtualFile file)
        {
            lock (files)
            {
                files[file.VirtualPath] = file;
                FilesAndDirectories.Add(file.VirtualPath);
                for (var dir = Paths.Directory(file.VirtualPath); dir.Length > 0; dir = dir == "/" ? "" : Paths.Directory(dir))
                    FilesAndDirectories.Add(dir);
            }
        }

        DictionaryVirtualFile Find(string virtualPath)
        {
            lock (files)
                return files.TryGetValue(Absolute(virtualPath), out var file) ? file : null;
        }

        static string Absolute(string virtualPath) => virtualPath.StartsWith("~") ? Paths.Absolute(virtualPath) : virtualPath;

        /// <summary>Registers this provider with ASP.NET in front of the ones there, and makes it the current one.</summary>
        public virtual void Setup()
        {
            Current = this;
            HostingEnvironment.RegisterVirtualPathProvider(this);
        }

        public override bool FileExists(string virtualPath)
        {
            return Find(virtualPath) != null || Previous.FileExists(virtualPath);
        }

        public override bool DirectoryExists(string virtualDir)
        {
            return FilesAndDirectories.Contains(Paths.RemoveSlash(Absolute(virtualDir))) || Previous.DirectoryExists(virtualDir);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            return (VirtualFile)Find(virtualPath) ?? Previous.GetFile(virtualPath);
        }

        public override string GetFileHash(string virtualPath, IEnumerable virtualPathDependencies)
        {
            return Find(virtualPath)?.Hash ?? Previous.GetFileHash(virtualPath, virtualPathDependencies);
        }

        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            var file = Find(virtualPath);
            return file != null ? file.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart)
                : Previous.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        }
    }

    /// <summary>A file that a DictionaryVirtualPathProvider holds.</summary>
    public abstract class DictionaryVirtualFile : VirtualFile, ICacheableObject
    {
        protected DictionaryVirtualFile(string virtualPath, DictionaryVirtualPathProvider provider) : base(virtualPath)
        {
            Provider = provider;
        }

        public DictionaryVirtualPathProvider Provider { get; private set; }

        public virtual string Hash => VirtualPath;

        public virtual CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies, DateTime utcStart)
        {
            return null;
        }
    }
}
