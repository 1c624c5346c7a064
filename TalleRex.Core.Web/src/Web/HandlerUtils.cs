/*
 * Decides whether a request path and verb have a non-default handler in the
 * system.web/httpHandlers configuration. Handlers.ForPath reads that section for each request
 * path, turns each entry into a HandlerAction and caches the array in a static case-insensitive
 * dictionary. HasHandler asks the actions in configuration order and takes the first definite
 * answer. PathMatches interprets each handler's comma-separated path attribute, using
 * SearchPattern for wildcard entries. Once Handlers is registered as a module, Collect runs at the
 * end of every request and folds equal actions from all cached arrays into one shared set, so the
 * arrays end up holding shared instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Configuration;
using Microsoft.Web.Infrastructure.DynamicModuleHelper;

namespace TalleRex.Core.Web {
	public partial class HandlerUtils {
		/// <summary>
		/// Built on the first GetStaticHandler call and returned on every later call.
		/// </summary>
		static IHttpHandler staticHandler;

		public static void Init() {
			// Adds Handlers as an HTTP module so that its Init can hook EndRequest for Collect.
			DynamicModuleUtility.RegisterModule(typeof (Handlers));
		}

		/// <summary>
		/// path is a handler's comma-separated path attribute and pathToMatch is the request path;
		/// the result is true as soon as any entry matches. Example: entry "*.axd" with
		/// "/app/x/y.axd" cuts pathToMatch to "/y.axd", which ends with ".axd", so the result is
		/// true.
		/// </summary>
		static internal bool PathMatches(string path, string pathToMatch) {
			if (string.IsNullOrEmpty(pathToMatch)) return false;
			var matches = false;
			var paths = path.Split(',');
			// From here pathToMatch is only the last segment with its slash, used for suffix
			// entries; fullPath keeps the whole path for the other kinds.
			var slashPos = pathToMatch.LastIndexOf('/');
			var fullPath = pathToMatch;
			string shortPath = null;
			if (slashPos != -1)
				pathToMatch = pathToMatch.Substring(slashPos);

			SearchPattern searchPattern = null;

			foreach (var p in paths) {
				if (p.Length == 0) continue;
				if (p == "*") {
					matches = true;
					break;
				}
				string fullMatchPath = null, endingMatchPath = null;
				if (p.Length > 0) {
					// A single leading '*' makes a plain suffix test ("*.ashx" gives ".ashx"), so
					// a '?' in such an entry is compared as a literal character.
					if (p[0] == '*' && p.IndexOf('*', 1) == -1)
						endingMatchPath = p.Substring(1);
					// An entry with no '*' and no leading slash is resolved against the current
					// execution directory, or against the app virtual path when there is no
					// request. If that directory is "/app", "x.ashx" becomes "/app/x.ashx"; a root
					// of "/" becomes empty so no double slash appears.
					if (p.IndexOf('*') == -1 && p[0] != '/') {
						var context = HttpContext.Current;
						var request = context != null ? context.Request : null;
						var currentPath = request != null ? Paths.Directory(request.CurrentExecutionFilePath) : HttpRuntime.AppDomainAppVirtualPath;
						if (currentPath == "/")
							currentPath = string.Empty;
						fullMatchPath = currentPath + "/" + p;
					}
				}
				if (fullMatchPath != null) {
					// Equal length plus a case-insensitive suffix test makes this a
					// case-insensitive whole-path equality.
					matches = fullMatchPath.Length == fullPath.Length && StrUtils.EndsWith(fullPath, fullMatchPath, true);
					if (matches) break;
					continue;
				}
				if (endingMatchPath != null) {
					matches = StrUtils.EndsWith(pathToMatch, endingMatchPath, true);
					if (matches) break;
					continue;
				}

				// All other entries (a leading slash, or '*' in the middle or more than once) go
				// through one SearchPattern that is recompiled for each entry, with the leading
				// slash dropped.
				var adjustedPattern = p[0] == '/' ? p.Substring(1) : p;
				if (searchPattern == null)
					searchPattern = new SearchPattern(adjustedPattern, true);
				else
					searchPattern.SetPattern(adjustedPattern, true);
				if (shortPath == null)
					shortPath = fullPath[0] == '/' ? fullPath.Substring(1) : fullPath;
				// A pattern with k slashes is compared only with the last k+1 segments of the
				// path, and that shortened path carries over to later entries.
				if (adjustedPattern.IndexOf('/') >= 0)
					shortPath = AdjustPath(adjustedPattern, shortPath);
				if (searchPattern.IsMatch(shortPath)) {
					matches = true;
					break;
				}
			}
			return matches;
		}

		static string AdjustPath(string pattern, string path) {
			var dirs = 0;
			foreach (var ch in pattern)
				if (ch == '/')
					dirs++;
			var end = path.Length - 1;
			for (; end >= 0; end--) {
				if (path[end] != '/') continue;
				dirs--;
				if (dirs == -1) break;
			}
			if (dirs >= 0 || end == 0) return path;
			return path.Substring(end + 1);
		}

		/// <summary>
		/// An entry with no type or with DefaultHttpHandler counts as no handler, so HasHandlerFor
		/// answers false for it.
		/// </summary>
		static bool IsDefaultHandler(HttpHandlerAction handler) {
			return string.IsNullOrEmpty(handler.Type) || handler.Type.StartsWith("System.Web.DefaultHttpHandler");
		}

		/// <summary>
		/// The first action that matches both verb and path decides: true for a real handler, false
		/// for a default one. When no action matches, the result is false.
		/// </summary>
		public static bool HasHandler(HttpContext context, string verb, string url) {
			var actions = Handlers.ForPath(url);
			return actions.Select(h => h.HasHandlerFor(verb, url)).FirstOrDefault(hasHandler => hasHandler.HasValue) ?? false;
		}

		public static bool HasHandler(HttpContext context) {
			var url = context.Request.CurrentExecutionFilePath;
			var verb = context.Request.RequestType;
			return HasHandler(context, verb, url);
		}

		/// <summary>
		/// Outside Mono, the framework's StaticFileHandler is created by reflection, and the true
		/// argument allows its non-public constructor; on Mono the StaticFileHandler class is used
		/// instead.
		/// </summary>
		public static IHttpHandler GetStaticHandler() {
			if (staticHandler == null) {
				if (!Runtime.IsMono) {
					var assembly = Assembly.GetAssembly(typeof(HttpApplication));
					staticHandler = Activator.CreateInstance(assembly.GetType("System.Web.StaticFileHandler"), true) as IHttpHandler;
				} else {
					//If running in mono or another .Net framework
					// Create a StaticFileHandler class instance
					staticHandler = new StaticFileHandler();
				}
			}
			return staticHandler;
		}

		/// <summary>
		/// A per-path copy of one configured handler entry. Cache points to an equal instance that
		/// is already in the shared set, and IsCache marks instances that Collect has folded in.
		/// </summary>
		public class HandlerAction {
			public string Verb;
			public string Path;
			public HandlerAction Cache;
			public bool IsCache, IsDefault, AllVerbs;

			public static implicit operator HandlerAction(HttpHandlerAction action) {
				return new HandlerAction {
					Verb = action.Verb,
					Path = action.Path,
					AllVerbs = string.IsNullOrEmpty(action.Verb) || (action.Verb == "*"),
					IsDefault = IsDefaultHandler(action)
				};
			}

			public bool? HasHandlerFor(string verb, string path) {
				// Returns null when the entry does not apply, so the caller moves on to the next
				// action. The verb test is a substring check, so a Verb of "GET,POST" accepts
				// "POST".
				return (!AllVerbs && !Verb.Contains(verb)) || !PathMatches(Path, path) ? null : (bool?)(!IsDefault);
			}
		}
	}

	public partial class HandlerUtils {
		/// <summary>
		/// Actions are equal when the path (case-insensitive), the verb (exact) and the default
		/// flag all agree. Equals also links an equal pair: the member not yet cached gets its
		/// Cache set to the cached one, which Collect relies on during UnionWith.
		/// </summary>
		public class Comparer : IEqualityComparer<HandlerAction> {
			public bool Equals(HandlerAction x, HandlerAction y) {
				var b = String.Compare(x.Path, y.Path, true) == 0 && x.Verb == y.Verb && x.IsDefault == y.IsDefault;
				if (b) {
					if (x.IsCache)
						y.Cache = x;
					else if (y.IsCache)
						x.Cache = y;
				}
				return b;
			}

			public int GetHashCode(HandlerAction obj) {
				return ((obj.IsDefault ? "~" : "") + obj.Path + obj.Verb).GetHashCode();    
			}
		}

		public class Handlers : HashSet<HandlerAction>, IHttpModule {
			/// <summary>
			/// Maps a request path to its action array, with case-insensitive keys; all reads and
			/// writes lock on this dictionary.
			/// </summary>
			private static Dictionary<string, HandlerAction[]> Paths = new Dictionary<string, HandlerAction[]>(StringComparer.OrdinalIgnoreCase);
			/// <summary>
			/// Set when a new array is added, so Collect only does work after ForPath has seen a
			/// new path.
			/// </summary>
			private static bool mustCollect = false;
			private static Handlers Cache = new Handlers();

			public Handlers() : base(new Comparer()) { }

			public static HandlerAction[] ForPath(string path) {
				HandlerAction[] actions = null;
				lock (Paths)
					Paths.TryGetValue(path, out actions);
				// The configuration is read outside the lock, so concurrent first calls may each
				// build an array; the first one added is kept, and each caller returns its own.
				if (actions == null) {
					var section = WebConfigurationManager.GetSection("system.web/httpHandlers", path) as HttpHandlersSection;
					actions = section.Handlers.OfType<HttpHandlerAction>().Select(handler => (HandlerAction) handler).ToArray();
					lock (Paths) {
						mustCollect = true;
						if (!Paths.ContainsKey(path))
							Paths.Add(path, actions);
					}
				}
				return actions;
			}

			/// <summary>
			/// Copies the arrays under the lock, then skips arrays whose first element is already
			/// cached. Each remaining array is merged into Cache, and each entry is replaced in
			/// place by its shared equal and marked IsCache. The arrays stored in Paths therefore
			/// end up pointing at the shared instances.
			/// </summary>
			public void Collect() {
				HandlerAction[][] handlers = null;
				lock (Paths) {
					if (!mustCollect) return;
					handlers = Paths.Values.ToArray();
					mustCollect = false;
				}
				foreach (var handler in handlers) {
					if (handler.Length == 0 || handler[0].IsCache) continue;
					lock (Cache) {
						Cache.UnionWith(handler);
						for (var i = 0; i < handler.Length; i++) {
							if (handler[i].Cache != null)
								handler[i] = handler[i].Cache;
							handler[i].IsCache = true;
						}
					}
				}
			}

			/// <summary>
			/// Each request end triggers Collect, which returns at once unless new paths were
			/// cached.
			/// </summary>
			public void Init(HttpApplication context) {
				context.EndRequest += (sender, args) => Collect();
			}

			public void Dispose() { }
		}
	}

	public partial class HandlerUtils {
		/// <summary>
		/// Compiles a glob made of literal runs, '*' and '?' into a linked list of ops that ends in
		/// End. With ignore set, both the literals and the tested text are lowercased.
		/// </summary>
		class SearchPattern {
			internal static readonly char[] WildcardChars = new char[] {'*', '?'};
			enum OpCode {
				ExactString,
				AnyChar,
				AnyString,
				End,
				True
			}

			class Op {
				public OpCode Code;
				public string Argument;
				public Op Next;

				public Op(OpCode code) {
					Code = code;
					Argument = null;
					Next = null;
				}
			}

			Op ops;
			bool ignore;

			public SearchPattern(string pattern) : this(pattern, false) { }

			public SearchPattern(string pattern, bool ignore) {
				SetPattern(pattern, ignore);
			}

			public void SetPattern(string pattern, bool ignore) {
				this.ignore = ignore;
				Compile(pattern);
			}

			public bool IsMatch(string text) {
				return Match(ops, text, 0);
			}

			void Compile(string pattern) {
				if (pattern == null) {
					throw new ArgumentException("Invalid search pattern.");
				}
				// A bare "*" compiles to True, which matches any text, including empty text.
				if (pattern == "*") {
					ops = new Op(OpCode.True);
					return;
				}
				ops = null;
				var pos = 0;
				Op last = null;
				while (pos < pattern.Length) {
					Op op;
					switch (pattern[pos]) {
						case '*':
							op = new Op(OpCode.AnyString);
							pos++;
							break;
						case '?':
							op = new Op(OpCode.AnyChar);
							pos++;
							break;
						default:
							op = new Op(OpCode.ExactString);
							// A literal run extends up to the next wildcard or to the end of the
							// pattern.
							var end = pattern.IndexOfAny(WildcardChars, pos);
							if (end < 0)
								end = pattern.Length;
							op.Argument = pattern.Substring(pos, end - pos);
							if (ignore)
								op.Argument = op.Argument.ToLower();
							pos = end;
							break;
					}
					if (last == null) {
						ops = op;
					} else {
						last.Next = op;
					}
					last = op;
				}
				// An empty pattern compiles to End alone, so it matches only empty text.
				if (last == null) {
					ops = new Op(OpCode.End);
					return;
				}
				last.Next = new Op(OpCode.End);
			}

			/// <summary>
			/// Walks the ops, advancing ptr through text. AnyString backtracks by trying the rest
			/// of the list at every position from ptr to the end. Example: "*.aspx" on "a.aspx"
			/// fails at ptr 0, then at ptr 1 ".aspx" matches and End sees ptr 6 equal the length.
			/// </summary>
			bool Match(Op op, string text, int ptr) {
				while (op != null) {
					switch (op.Code) {
						case OpCode.True:
							return true;
						case OpCode.End:
							return ptr == text.Length;
						case OpCode.ExactString:
							var len = op.Argument.Length;
							if (ptr + len > text.Length)
								return false;
							var cmp = text.Substring(ptr, len);
							if (ignore)
								cmp = cmp.ToLower();
							if (cmp != op.Argument)
								return false;
							ptr += len;
							break;
						case OpCode.AnyChar:
							// Consumes exactly one character and fails if that runs past the end
							// of the text.
							ptr++;
							if (ptr > text.Length)
								return false;
							break;
						case OpCode.AnyString:
							do {
								if (Match(op.Next, text, ptr))
									return true;
								ptr++;
							} while (ptr <= text.Length);
							return false;
					}
					op = op.Next;
				}
				return true;
			}
		}

		public class StrUtils {
			/// <summary>
			/// Returns true if str1 ends with str2 (case sensitive)
			/// </summary>		
			static public bool EndsWith(string str1, string str2) {
				return EndsWith(str1, str2, false);
			}

			/// <summary>
			/// Returns true if str1 ends with str2
			/// </summary>        
			static public bool EndsWith(string str1, string str2, bool ignore_case) {
				// An empty suffix always matches; otherwise only the tail of str1 is compared,
				// using the invariant culture.
				var len2 = str2.Length;
				if (len2 == 0) {
					return true;
				}
				var len1 = str1.Length;
				if (len2 > len1) {
					return false;
				}
				return String.Compare(str1, len1 - len2, str2, 0, len2, ignore_case,
					System.Globalization.CultureInfo.InvariantCulture) == 0;
			}
		}
	}
}
