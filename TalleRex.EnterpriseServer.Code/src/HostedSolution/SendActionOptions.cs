/*
 * Bundles the inputs of a send action into one object: request data, shadow groups, PIM roles and
 * groups, an access token, two authorize-without-sending flags, authorizer ids and an
 * auto-approval flag. Each value comes in through the primary constructor and is copied into a
 * property with a private setter, so callers can read these values but not reassign them.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// isUserAutoApproved is optional and defaults to false, so callers may leave it out.
/// </summary>
public class SendActionOptions(CreatePAMRequestData requestData, IList<ServicePAMShadowGroup> shadowGroups, DirectoryRole[] pimRoles, PimEligibleEntraGroup[] pimGroups, GeneralAccessToken token, bool allowAuthorizeWithoutSendingRequestForPim, bool allowAuthorizeWithoutSendingRequestForPam, int[] pamAuthorizersIds, bool isUserAutoApproved = false)
{
    public CreatePAMRequestData RequestData { get; private set; } = requestData;
    public IList<ServicePAMShadowGroup> ShadowGroups { get; private set; } = shadowGroups;
    public DirectoryRole[] PimRoles { get; private set; } = pimRoles;
    public PimEligibleEntraGroup[] PimGroups { get; private set; } = pimGroups;
    public GeneralAccessToken Token { get; private set; } = token;
    public bool AllowAuthorizeWithoutSendingRequestForPim { get; private set; } = allowAuthorizeWithoutSendingRequestForPim;
    public bool AllowAuthorizeWithoutSendingRequestForPam { get; private set; } = allowAuthorizeWithoutSendingRequestForPam;
    /// <summary>
    /// The property keeps the array reference it was given, so holders of that array can still
    /// change its elements.
    /// </summary>
    public int[] PamAuthorizersIds { get; private set; } = pamAuthorizersIds;
    public bool IsUserAutoApproved { get; private set; } = isUserAutoApproved;
}
