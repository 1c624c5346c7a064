/*
 * Gathers a domain's mail-authentication results in DomainMailAuthResult: an SPF evaluation with
 * its include chain, a DMARC evaluation, one DKIM evaluation per selector, MX hosts, the sender
 * PTR and the DNSSEC state. SPF, DMARC and each DKIM key have their own Authenticated flag, and
 * SPF and DMARC also have their own Error string, so one failed check need not hide the others.
 */
using System.Collections.Generic;
using TalleRex.Base;

namespace TalleRex.EnterpriseServer.Base.DnsServers;

public class DomainMailAuthResult
{
	public string Domain { get; set; }
	public SpfEvaluation Spf { get; set; } = new();
	public DmarcEvaluation Dmarc { get; set; } = new();
	public List<DkimKeyEvaluation> Dkim { get; set; } = new();
	public List<string> MxHosts { get; set; } = new();
	public bool MxAuthenticated { get; set; }
	/// <summary>
	/// SenderPtr has no initializer, unlike the evaluations and lists above, so it is null until
	/// set.
	/// </summary>
	public PtrEvaluation SenderPtr { get; set; }
	public DnssecState Dnssec { get; set; }
	public List<string> Notes { get; set; } = new();
}

public class SpfEvaluation
{
	public string Record { get; set; }

	public bool MultipleRecords { get; set; }

	public string AllQualifier { get; set; }

	public int LookupCount { get; set; }

	public bool LookupLimitExceeded { get; set; }

	public List<SpfInclude> Includes { get; set; } = new();

	public List<string> Mechanisms { get; set; } = new();

	public bool Authenticated { get; set; }

	public string Error { get; set; }
}

public class SpfInclude
{
	public string Domain { get; set; }
	public string Record { get; set; }
	public int Depth { get; set; }
	public string Error { get; set; }
}

public class DmarcEvaluation
{
	public string Record { get; set; }
	public string FoundAt { get; set; }
	public string Policy { get; set; }
	public string SubdomainPolicy { get; set; }
	/// <summary>
	/// Percent starts at 100 and both alignments at "r", DMARC's defaults for omitted pct, adkim
	/// and aspf tags. A record without those tags therefore reads as full coverage with relaxed
	/// alignment.
	/// </summary>
	public int Percent { get; set; } = 100;
	public string Rua { get; set; }
	public string Ruf { get; set; }
	public string AlignmentDkim { get; set; } = "r";
	public string AlignmentSpf { get; set; } = "r";
	public bool Authenticated { get; set; }
	public string Error { get; set; }
}

public class DkimKeyEvaluation
{
	public string Selector { get; set; }
	public string Name { get; set; }
	public bool Found { get; set; }
	public string KeyType { get; set; }

	public bool Revoked { get; set; }
	public string CnameTarget { get; set; }
	public bool Authenticated { get; set; }
}

public class PtrEvaluation
{
	public string IpAddress { get; set; }
	public List<string> PtrNames { get; set; } = new();
	public bool ForwardConfirmed { get; set; }
}
