using System.Collections;
using System.Web.Caching;

namespace TalleRex.Core.Web
{
	/// <summary>
	/// Abstruckt Schnittstelle zur Bereitstellung eines Hashwertes für ein Cacheable Object.
	/// </summary>
	public interface ICacheableObject
	{
		/// <summary>
		/// Hashwert des Objektes, mit dem im Cache gesucht werden kann.
		/// </summary>
        string Hash { get; }

		/// <summary>
		/// Erstellt den Cache Dependency des Objektes. Der Cache Dependency wird nach der Wiederherstellung des Objektes
		/// aus dem Filesystem in den Cache eingetragen, so dass der neue Cache Eintrag selber verwaltet werden kann.
		/// </summary>
		CacheDependency GetCacheDependency( string virtualPath, IEnumerable virtualPathDependencies,
		                                    System.DateTime utcStart );
	}
}
