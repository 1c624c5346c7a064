using System;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// A Public Suffix List as held in storage, with the identification that was
/// read out of its own file.
/// </summary>
public sealed class StoredPublicSuffixList
{
	/// <summary>
	/// The document <c>Content</c> was fetched from.
	/// </summary>
	public string SourceUrl { get; set; } = "https://publicsuffix.org/list/public_suffix_list.dat";

	/// <summary>
	/// The date the list was published, from its own header.
	/// </summary>
	public string? Version { get; set; }

	/// <summary>
	/// The revision it was built from, from its own header.
	/// </summary>
	public string? Commit { get; set; }

	/// <summary>
	/// The full list text.
	/// </summary>
	public string Content { get; set; } = string.Empty;

	/// <summary>
	/// Rule counts are stored with the text so a list can be described without being parsed again.
	/// </summary>
	public int IcannRuleCount { get; set; }

	public int PrivateRuleCount { get; set; }

	/// <summary>
	/// Set when this is the seed shipped with the product rather than a copy
	/// synchronized from publicsuffix.org.
	/// </summary>
	public bool IsEmbeddedSeed { get; set; }

	/// <summary>
	/// Persisted as UTC; the Kind is restored explicitly after read because the
	/// provider yields Unspecified.
	/// </summary>
	public DateTime SyncedUtc { get; set; }

	/// <summary>
	/// Left without a default, so it may be null when the list was not written by a named caller.
	/// </summary>
	public string SyncedBy { get; set; }
}
