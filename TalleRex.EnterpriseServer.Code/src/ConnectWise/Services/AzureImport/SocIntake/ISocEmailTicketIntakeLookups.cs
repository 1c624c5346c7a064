using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

/// <summary>
/// Data lookups behind SOC email intake, kept apart from the service so decisions can be tested
/// without a database.
/// </summary>
public interface ISocEmailTicketIntakeLookups
{
    /// <summary>
    /// True when the SOC pipeline is enabled.
    /// </summary>
    bool IsSocPipelineEnabled();

    /// <summary>
    /// Board names configured for the SOC pipeline.
    /// </summary>
    IReadOnlyCollection<string> GetSocBoardNames();

    /// <summary>
    /// Among supplied ticket ids, return those linked to an incident or a risky user.
    /// </summary>
    HashSet<int> GetIncidentOrRiskLinkedTicketIds(IReadOnlyCollection<int> ticketIds);

    /// <summary>
    /// Organization candidates for the given company identifier.
    /// </summary>
    IReadOnlyCollection<CompanyOrganizationRule.Candidate> GetOrganizationCandidates(string companyIdentifier);
}
