/*
 * Carries the data of a sent privileged access request, from the customer, authorizer and
 * requesting user to the link, reason, location, shadow groups and PIM roles and groups. Internal
 * setters let only this assembly fill these values.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

public class SentPrivilegedAccessRequestOptions
{
    public UserInfo Customer { get; internal set; }

    public int AuthorizerUserId { get; internal set; }

    public UserInfo RequestUser { get; internal set; }

    public string ConfirmationLink { get; internal set; }

    public string ReasonForElevation { get; internal set; }

    public IPGeolocationData Location { get; internal set; }

    public IList<ServicePAMShadowGroup> ShadowGroups { get; internal set; }

    public DirectoryRole[] PimRoles { get; internal set; }

    public PimEligibleEntraGroup[] PimGroups { get; internal set; }

    /// <summary>
    /// This setter is public, unlike the others, so code outside the assembly can assign it.
    /// </summary>
    public ExchangeAccount LinkedOrgUser { get; set; }
}
