using System;
using System.Threading;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// A parsed list together with what is needed to recognise that the database
/// row and the additions resource have not changed since.
/// </summary>
public sealed class PublicSuffixSnapshot
{
	private readonly Lazy<Nager.PublicSuffix.DomainParser> _registrationParser;

	public PublicSuffixSnapshot(
		Nager.PublicSuffix.DomainParser parser,
		PublicSuffixListInfo info,
		bool includePrivate,
		string additions,
		DateTime loadedUtc,
		Func<Nager.PublicSuffix.DomainParser>? registrationParser = null)
	{
		Parser = parser;
		// Lazy keeps the registration parser from being built until it is first read; without a
		// factory it is the main parser itself.
		_registrationParser = new Lazy<Nager.PublicSuffix.DomainParser>(
			registrationParser ?? (() => parser));
		Info = info;
		IncludePrivate = includePrivate;
		Additions = additions;
		LoadedUtc = loadedUtc;
	}

	public Nager.PublicSuffix.DomainParser Parser { get; }

	/// <summary>
	/// The parser used to resolve a registrable domain.
	/// </summary>
	/// <remarks>
	/// It is only built when asked for, so a cold cache costs one parse rather
	/// than two.
	/// </remarks>
	public Nager.PublicSuffix.DomainParser RegistrationParser
		=> _registrationParser.Value;

	public PublicSuffixListInfo Info { get; }

	public bool IncludePrivate { get; }

	public string Additions { get; }

	public DateTime LoadedUtc { get; }
}

/// <summary>
/// Holds the parsed list and tells when to re-read it.
/// </summary>
public sealed class PublicSuffixCache
{
	/// <summary>
	/// Static, so every cache instance in the process sees one invalidation.
	/// </summary>
	private static int _version;

	internal object Sync { get; } = new();

	internal PublicSuffixSnapshot? Snapshot { get; set; }

	/// <summary>
	/// The version the current snapshot was built at.
	/// </summary>
	internal int SeenVersion { get; set; } = -1;

	/// <summary>
	/// A process-local stamp that moves when a sync or a restore completes,
	/// so the list is reloaded at most once per change instead of reparsing
	/// the full list on every check.
	/// </summary>
	internal static int Version => Volatile.Read(ref _version);

	public static void Invalidate()
	{
		// Interlocked keeps concurrent invalidations from being lost, and pairs with the volatile
		// read so readers see the new stamp.
		Interlocked.Increment(ref _version);
	}
}
