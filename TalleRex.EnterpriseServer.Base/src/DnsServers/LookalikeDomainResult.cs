/*
 * Carries one lookalike-domain check: the risk level with its reasons, the closest matching
 * domain, and optional age, SPF and MX facts.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.DnsServers;

public class LookalikeDomainResult
{
    public string Domain { get; set; }
    public string RegistrableDomain { get; set; }
    public LookalikeRiskLevel RiskLevel { get; set; }
    public List<string> Reasons { get; set; } = new();
    public string ClosestDomain { get; set; }
    public bool ClosestIsOrganizationDomain { get; set; }
    /// <summary>
    /// These stay null when the fact was not filled, so false or zero is not confused with unknown.
    /// </summary>
    public int? AgeDays { get; set; }
    public bool? IsNewlyRegistered { get; set; }
    public bool? HasSpf { get; set; }
    public bool? HasMx { get; set; }
    public List<string> Notes { get; set; } = new();
}
