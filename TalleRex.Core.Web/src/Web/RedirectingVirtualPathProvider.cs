/*
 * Makes content stored in per-server-type folders appear at the application's own paths.
 * Redirections lists a folder for each ServerTypes flag, plus WCF subfolders. RedirectedPaths
 * turns a requested path into candidates for the folders active under Server.Type, followed by the
 * path itself. Existence checks, GetFile and GetDirectory ask the base provider about those
 * candidates. IsForbiddenPath hides the folders of inactive types. RedirectingFile and
 * RedirectingDirectory show found items under the requested path while reading from the real ones,
 * using Current to filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;

namespace TalleRex.Core.Web {
	public class RedirectingVirtualPathProvider: DictionaryVirtualPathProvider {
		public const string WCFPath = "/WCF";

		public struct Redirection {
			public string Path;
			public ServerTypes Type;
		}

		public static RedirectingVirtualPathProvider Current { get; private set; }

		public IEnumerable<Redirection> Redirections {
			get {
				// Steps through the single-bit values from None+1 by doubling, up to WCF; each
				// flag's name, with any "None, " removed, becomes the folder name.
				for (var type = ServerTypes.None + 1; type <= ServerTypes.WCF; type = (ServerTypes)((int)type << 1)) {
					var appType = type.ToString().Replace("None, ", "");
					var r = new Redirection {
						Path = "/" + appType,
						Type = type
					};
					yield return r;
					// A type that shares a bit with WCF also gets a nested "/<name>/WCF" folder.
					if ((type & ServerTypes.WCF) > 0) {
						r = new Redirection {
							Path = "/" + appType + WCFPath,
							Type = type
						};
						yield return r;
					}
				}
				// The top-level "/WCF" folder carries a mask type, so it counts as active whenever
				// Server.Type shares a bit with 0x1FF.
				yield return new Redirection {
					Path = WCFPath,
					Type = (ServerTypes) 0x1FF
				};
			}
		}

		public IEnumerable<Redirection> CurrentRedirections {
			get {
				var type = Server.Type;
				return Redirections.Where(r => ((r.Type & type) != 0));
			}
		}

		/// <summary>
		/// Example: with app "/app", path "/app/x/y.aspx" and one active folder "/Foo", the app
		/// prefix is stripped, then "/app/Foo/x/y.aspx" is yielded, then "/app/x/y.aspx". The order
		/// sets priority for GetFile.
		/// </summary>
		public IEnumerable<string> RedirectedPaths(string path) {
			var app = Paths.RemoveSlash(HostingEnvironment.ApplicationVirtualPath);
			if (app == "/")
				app = "";
			// "~/x" becomes "/x" before the app prefix is added back.
			if (path.StartsWith("~/")) {
				path = path.Substring(1);
			} else if (app != "" && path.StartsWith(app)) {
				path = path.Substring(HostingEnvironment.ApplicationVirtualPath.Length);
				app = Paths.RemoveSlash(HostingEnvironment.ApplicationVirtualPath);
			}
			path = Paths.RemoveSlash(path);
			foreach (var r in CurrentRedirections)
				yield return app + r.Path + path;
			yield return app + path;
		}

		public bool IsForbiddenPath(string path) {
			var app = Paths.RemoveSlash(HostingEnvironment.ApplicationVirtualPath);
			if (app == "/")
				app = "";
			if (path.StartsWith("~/")) {
				path = path.Substring(1);
			} else if (app != "" && path.StartsWith(app)) {
				path = path.Substring(app.Length);
			}
			// On Mono, .asmx files are hidden unless they are under /AspNet/ or are one of the two
			// named services.
			if (Runtime.IsMono && path.EndsWith(".asmx") && !path.Contains("/AspNet/") && !path.EndsWith("/AutoDiscovery.asmx") && !path.EndsWith("/ServerInfo.asmx")) {
				return true;
			}
			var type = Server.Type;
			// A path inside a folder of an inactive type is forbidden. For an active type, only
			// direct access into its nested WCF folder is forbidden.
			foreach (var r in Redirections) {
				if ((type & r.Type) == 0) {
					if (!path.StartsWith(r.Path + "/")) continue;
					return true;
				}
				if (path.StartsWith(r.Path + WCFPath + "/"))
					return true;
			}
			return false;
		}

		public override bool DirectoryExists(string virtualPath) {
			// An empty or forbidden path does not exist; otherwise any existing candidate counts.
			return !String.IsNullOrEmpty(virtualPath) && !IsForbiddenPath(virtualPath) && RedirectedPaths(virtualPath).Any(p => base.DirectoryExists(p));
		}

		public override bool FileExists(string virtualPath) {
			return !String.IsNullOrEmpty(virtualPath) && !IsForbiddenPath(virtualPath) && RedirectedPaths(virtualPath).Any(p => base.FileExists(p));
		}

		public override VirtualFile GetFile(string virtualPath) {
			var existing = RedirectedPaths(virtualPath).FirstOrDefault(p => base.FileExists(p));
			// A file found at another path is wrapped, so that its VirtualPath stays the requested
			// one.
			return existing != null ? (existing != virtualPath ? new RedirectingFile(virtualPath, base.GetFile(existing)) : base.GetFile(virtualPath)) : null;
		}

		public override VirtualDirectory GetDirectory(string virtualDir) {
			// The root "/" is put back after the slash is removed.
			virtualDir = Paths.RemoveSlash(virtualDir);
			if (virtualDir == "")
				virtualDir = "/";
			var dirs = RedirectedPaths(virtualDir).Where(p => base.DirectoryExists(p));
			if (dirs.Any()) {
				// dirs is lazy and is re-run by Any, Count, First and each later enumeration. When
				// only the path itself exists, the plain base directory is returned; otherwise all
				// existing candidates are merged.
				if (dirs.Count() == 1 && dirs.First() == virtualDir)
					return base.GetDirectory(virtualDir);
				var baseDirs = dirs.Select(path => base.GetDirectory(path));
				return new RedirectingDirectory(virtualDir, baseDirs);
			}
			return null;
		}

		public override void Setup() {
			base.Setup();
		}

		public static void Init() {
			var provider = new RedirectingVirtualPathProvider();
			Current = provider;
			provider.Setup();
		}
	}

	public class RedirectingFile: VirtualFile {
		VirtualFile baseFile;

		public RedirectingFile(string virtualPath, VirtualFile baseFile) : base(virtualPath) {
			this.baseFile = baseFile;
		}

		public override Stream Open() {
			return baseFile.Open();
		}
	}

	public class RedirectingDirectory: VirtualDirectory {
		IEnumerable<VirtualDirectory> baseDirs;

		/// <summary>
		/// Sorting is only needed when listings from more than one base directory are merged.
		/// </summary>
		bool IsSingle {
			get {
				return baseDirs.Count() <= 1;
			}
		}

		public RedirectingDirectory(string virtualPath, params VirtualDirectory[] baseDirs): base(virtualPath) {
			this.baseDirs = baseDirs;
		}

		public RedirectingDirectory(string virtualPath, IEnumerable<VirtualDirectory> baseDirs) : base(virtualPath) {
			this.baseDirs = baseDirs;
		}

		public bool IsForbiddenPath(string path) {
			return RedirectingVirtualPathProvider.Current.IsForbiddenPath(path);
		}

		public IEnumerable<T> Ordered<T>(IEnumerable<T> sequence) where T: VirtualFileBase {
			if (IsSingle)
				return sequence;
			return sequence.OrderBy(x => x.VirtualPath);
		}

		/// <summary>
		/// Rewraps each item so that its path sits under this directory; each child directory wraps
		/// a single base. Mixed Children lists directories first, then files.
		/// </summary>
		public IEnumerable<T> Result<T>(IEnumerable<T> sequence) where T : VirtualFileBase {
			if (typeof(T) == typeof(VirtualFileBase)) {
				var dirs = sequence.OfType<VirtualDirectory>().Select(dir => new RedirectingDirectory(VirtualPath + "/" + dir.Name, new VirtualDirectory[] { dir }));
				var files = sequence.OfType<VirtualFile>().Select(file => new RedirectingFile(VirtualPath + "/" + file.Name, file));
				dirs = Ordered(dirs);
				files = Ordered(files);
				sequence = dirs.OfType<T>().Concat(files.OfType<T>());
			} else if (typeof(T) == typeof(VirtualFile)) {
				sequence = sequence.OfType<VirtualFile>().Select(file => new RedirectingFile(VirtualPath + "/" + file.Name, file)).OfType<T>();
			} else {
				sequence = sequence.OfType<VirtualDirectory>().Select(dir => new RedirectingDirectory(VirtualPath + "/" + dir.Name, new VirtualDirectory[] { dir })).OfType<T>();
			}
			return sequence;
		}

		public override IEnumerable Children {
			get {
				// Entries forbidden for this server type are dropped from each base listing before
				// merging.
				return Result(baseDirs.SelectMany(dir => dir.Children.OfType<VirtualFileBase>().Where(f => !IsForbiddenPath(f.VirtualPath))));
			}
		}

		public override IEnumerable Directories {
			get {
				return Result(baseDirs.SelectMany(dir => dir.Directories.OfType<VirtualDirectory>().Where(d => !IsForbiddenPath(d.VirtualPath))));
			}
		}

		public override IEnumerable Files {
			get {
				return Result(baseDirs.SelectMany(dir => dir.Files.OfType<VirtualFile>().Where(f => !IsForbiddenPath(f.VirtualPath))));
			}
		}
	}
}
