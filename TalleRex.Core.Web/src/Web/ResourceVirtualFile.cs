using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Management;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using TalleRex.Extensions;
using TalleRex.Core;
using Microsoft.CSharp;
using System.Linq;
using TalleRex.Core.Web.WCF;
using TalleRex.Core.Web;

namespace TalleRex.Core.Web
{
    /// <summary>
    /// Creates a virtual path from an embedded resource, available through an IIS Web request.
    /// </summary>
    public class ResourceVirtualFile : DictionaryVirtualFile //VirtualFile
    {
      // ReSharper disable once InconsistentNaming  
      public const string VirtualResourceContentPrefix = @"vfile://";
      // ReSharper disable once InconsistentNaming  
      public const string VirtualResourceContentZipPrefix = @"vfilez://";
      // ReSharper disable once InconsistentNaming  
      public const string VirtualResourceContent7ZipPrefix = @"vfile7z://";
      
      /// <summary>
      /// Initializes a new instance of the <see cref="ResourceVirtualFile"/> class.
      /// </summary>
      /// <param name="path">The virtual resourcePath.</param>
      /// <param name="provider">The provider.</param>
      /// <param name="a">a.</param>
      /// <param name="set">The set.</param>
      /// <param name="resourceName">Name of the resource.</param>
      public ResourceVirtualFile(string path, DictionaryVirtualPathProvider provider, Assembly a, ResourceSet set, string resourceName, CompressionAlgorithms zipped = CompressionAlgorithms.Uncompressed, bool changeToWCFService = false)
          : base(path, provider)
      {
          Assembly = a;
          ResourceSet = set;
          ResourceName = resourceName;
          Zipped = zipped;
          ChangeToWCFService = changeToWCFService;
      }

      public Assembly Assembly { get; protected set; }

      /// <summary>
      /// Gets or sets the name of the resource.
      /// </summary>
      /// <value>The name of the resource.</value>
      public string ResourceName { get; protected set; }

      /// <summary>
      /// Gets or sets the resource set.
      /// </summary>
      /// <value>The resource set.</value>
      public ResourceSet ResourceSet { get; protected set; }

      /// <summary>
      /// Gets or sets the zipping status.
      /// </summary>
      /// <value>The zipping status.</value>
      public CompressionAlgorithms Zipped { get; protected set; }

      /// <summary>
      /// Gets or sets the change to WCF service.
      /// </summary>
      /// <value>The Service.</value>
      public bool ChangeToWCFService { get; protected set; }
      
      /// <summary>
      /// Never set in this class, so it stays 0.
      /// </summary>
      public int ResourcePos { get; protected set; }

      /// <summary>
      /// When overridden in a derived class, opens a read-only <see cref="T:System.IO.Stream"/> on the virtual file.
      /// </summary>
      /// <returns>
      /// A read-only <see cref="T:System.IO.Stream"/> to the virtual file.
      /// </returns>
      public override Stream Open()
      {
        try
        { 
          Stream content;
          // Without a resource set the content is read straight from the assembly manifest under
          // ResourceName.
          if ( ResourceSet == null )
						content = new StreamWrapper(Assembly.GetManifestResourceStream(ResourceName), true);
		      else 
		        content = new StreamWrapper((Stream)ResourceSet.GetObject(ResourceName), true);
              
          if ( Zipped == CompressionAlgorithms.Lzma )
            content = new LzmaStream(content);
          else if ( Zipped == CompressionAlgorithms.Deflate ) {
            // Deflate output is copied into memory so the returned stream stays readable after the
            // deflate stream is disposed.
            using ( DeflateStream zip = new DeflateStream(content, CompressionMode.Decompress) ) {
              MemoryStream mem = new MemoryStream();
              zip.CopyTo(mem);
              mem.Position = 0;
              content = mem;
            }
          }
          var ext = Paths.Extension(ResourceName).ToLower(); // Paths accepts backslashes
          // Only page and service markup is rewritten; every other file is returned as stored.
          if ( ext == "aspx" || ext == "ascx" || ext == "asmx" || ext == "ashx" || ext == "svc" ) { 
            string txt = new StreamReader(content).ReadToEnd();
            // Line endings are normalized to LF on Mono on non-Windows.
            if ( Runtime.IsMono && !Runtime.IsWindows )
              txt = txt.Replace("\r\n", "\n");
            if ( ChangeToWCFService ) { 
              // Turns a WebService directive into a ServiceHost directive for the WCF variant.
              txt = Regex.Replace(txt, @"(@\s*)WebService", "${1}ServiceHost");
              // A Class value with no comma gets this assembly's full name added, so the service
              // type resolves from the resource assembly. Both forms use
              // TalleRexServiceHostFactory.
              txt = Regex.Replace(txt, @"Class\s*=\s*['""]([^'""]*)['""]", match => match.Groups[1].Value.Contains(',') ? 
                  $@"Service=""{ match.Groups[1].Value }""  Factory=""{typeof(TalleRexServiceHostFactory).FullName}, {typeof(TalleRexServiceHostFactory).Assembly.GetName().Name}""" : 
                  $@"Service=""{ match.Groups[1].Value }, { Assembly.FullName }""  Factory=""{typeof(TalleRexServiceHostFactory).FullName}, {typeof(TalleRexServiceHostFactory).Assembly.GetName().Name}""" );
            }
            var mem = new MemoryStream();
            var wr = new StreamWriter(mem);
            // On .NET Framework an Assembly directive is added so the page compiles against the
            // assembly that holds its code.
            if ( Runtime.IsNetFX ) {
              wr.Write("<%@ Assembly Name=\"");
              wr.Write(Assembly.GetName().Name);
              wr.WriteLine("\" %>");
            }
            wr.Write(txt);
            wr.Flush();
            mem.Position = 0;
            content = mem;
          }
					return content;
        }
        catch ( Exception ) {
          if ( Debugger.IsAttached )
            Debugger.Break();
          throw;
        }
	    }

      public override string Hash
      {
        get
        {
          // The mono assemblies created by the MonoDUpdate.sh script are quite large due to lots of embedded css files.
          // To avoid caching problems when these css files are updated, we compute a hash code based on the FullName
          // of the assembly, the last write time of the assembly and the actual virtual path of this resource - 
          // this last addition allows us to deal with substitution of resource files in the eclipse mono project -
          // where a "mono-virtual-files" directory is created with all web resources and then deployed into production via
          // the MonoDUpdate.sh script
          int hash = new Random(Assembly.FullName.GetHashCode()).Next() ^ 
                     new Random(File.GetLastWriteTimeUtc(Assembly.Location).ToFileTime().GetHashCode()).Next() ^
                     new Random(VirtualPath.GetHashCode()).Next();
          VirtualFile actual = HostingEnvironment.VirtualPathProvider.GetFile(VirtualPath);
          // When another provider serves this path, its hash or type name is mixed in so the cache
          // changes with the file actually served.
          if ( !ReferenceEquals(actual, this) ) {
            if ( actual is ICacheableObject )
              hash ^= ((ICacheableObject)actual).Hash.GetHashCode();
            else 
              hash ^= new Random(HostingEnvironment.VirtualPathProvider.GetFile(VirtualPath).GetType().FullName.GetHashCode()).Next();
          }
          return hash.ToString("X");
        }
      }

      /// <summary>
      /// Returning null means no cache dependency, so the hash alone decides whether cached output
      /// is stale.
      /// </summary>
      public override CacheDependency GetCacheDependency(string virtualPath, System.Collections.IEnumerable virtualPathDependencies, DateTime utcStart)
      {
        return null;
      }

      /// <summary>
      /// File-backed stream that copies a source stream into a file and is then read from the
      /// start.
      /// </summary>
      public class FileStreamWrapper : FileStream
      {
        private const bool DummyPath = false;
        private const bool SaveContent = true;
        public bool OwnsStream;
        public virtual Stream BaseStream { get; set; }

        /// <summary>
        /// One temp file is shared by every wrapper that is created without a path.
        /// </summary>
        public static string TempPath = Path.GetTempFileName();
        
        /* Creates the path if not existing */
        public static string CreatePath(string path)
        {
          path = path ?? TempPath;
          var dir = Path.GetDirectoryName(path);
          if ( !Directory.Exists(dir) )
            Directory.CreateDirectory(dir);
          return path;
        }
        /// <summary>
        /// For the reading only! But we write it.
        /// </summary>
        public FileStreamWrapper(string path = null, bool ownsStream = true)
          : base(CreatePath(path), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 1024)
        {
          OwnsStream = ownsStream;
        }
        
        public FileStreamWrapper(Stream baseStream, string path = null, bool ownsStream = true)
          : this(path, ownsStream)
        {
          // Copying into this stream relies on the ReadWrite access mode.
          baseStream.CopyTo(this);
          Seek(0, SeekOrigin.Begin);
        }

        public static StreamWrapper Create(bool ownsStream = true)
        {
          return OnCreate(null, ownsStream);
        }

        public static StreamWrapper Create(Stream baseStream, bool ownsStream = true)
        {
          return OnCreate(baseStream, ownsStream);
        }

        /// <summary>
        /// Replaceable factory, so the wrapper type returned by Create can be exchanged.
        /// </summary>
        public static Func<Stream, bool, StreamWrapper> OnCreate =
          (baseStream, ownsStream) => new StreamWrapper(baseStream, ownsStream); 
      }
    }
}
