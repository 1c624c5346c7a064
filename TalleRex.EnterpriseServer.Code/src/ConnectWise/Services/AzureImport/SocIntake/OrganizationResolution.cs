namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;

/// <summary>
/// Outcome of resolving the organization a LimaCharlie alert belongs to.
///
/// The distinction between "none" and "ambiguous" has to survive this hop - collapsing it back to
/// "didn't resolve" would let a name shared by two tenants park an alert on whichever one the
/// search ranked first.
/// </summary>
public readonly record struct OrganizationResolution(OrganizationResolutionStatus Status, int OrgItemId)
{
    /// <summary>
    /// Resolved is the only status carrying an id; None and Ambiguous always carry 0, so check
    /// Status rather than testing the id.
    /// </summary>
    public static OrganizationResolution Resolved(int orgItemId) =>
        new(OrganizationResolutionStatus.Resolved, orgItemId);

    public static OrganizationResolution None => new(OrganizationResolutionStatus.None, 0);

    public static OrganizationResolution Ambiguous => new(OrganizationResolutionStatus.Ambiguous, 0);
}
