using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CustomFields;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeUsersReport;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.HostedSolution.Import;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using OrphanedAdUser = TalleRex.EnterpriseServer.Base.HostedSolution.OrphanedAdUser;
using OrganizationAzureSecuritySettings = TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationAzureSecuritySettings;
using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
using OrganizationO365TenantInfo = TalleRex.Providers.Base.HostedSolution.OrganizationO365TenantInfo;
using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using OrganizationUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUsersPaged;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;
using OrganizationUserProjectionsPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserProjectionsPaged;
using OrganizationUserIncludesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserIncludesPaged;
using OrganizationUserSummariesPaged = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummariesPaged;
using UserAdvancedCriteria = TalleRex.Providers.Base.HostedSolution.UserAdvancedCriteria;
using UserSearchResult = TalleRex.Providers.Base.HostedSolution.UserSearchResult;
using UserFieldInfo = TalleRex.Providers.Base.HostedSolution.UserFieldInfo;
using OrganizationUserSummary = TalleRex.Providers.Base.HostedSolution.OrganizationUserSummary;
using OrganizationUserFacets = TalleRex.Providers.Base.HostedSolution.OrganizationUserFacets;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
using ExchangeAccountArchive = TalleRex.Providers.Base.HostedSolution.ExchangeAccountArchive;
using ExchangeAccountsPaged = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPaged;
using ExchangeAccountsPasswordChangeRequest = TalleRex.Providers.Base.HostedSolution.ExchangeAccountsPasswordChangeRequest;
using StorageSpaceFileItem = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFileItem;
using OrganizationDeletedUser = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser;
using OrganizationDeletedUsersPaged = TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUsersPaged;
using PasswordPolicyResult = TalleRex.Providers.ResultObjects.PasswordPolicyResult;
using DirectoryEntryForImportFilter = TalleRex.Providers.HostedSolution.DirectoryEntryForImportFilter;
using SyncGroupWithO365Result = TalleRex.Providers.Base.MicrosoftOnlineServices.SyncGroupWithO365Result;
using PasswordResetState = TalleRex.EnterpriseServer.Base.Users.PasswordResetState;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// Members whose data model or agent call exists nowhere in the repo; each refuses the way OrganizationController.Unserved's members do.
public partial class OrganizationController
{
    private const string PamModelsMissing = "Privileged access management cannot be served: its request, review and grant flow (CreatePAMRequestData, PrivilegedAccessManagementRequestData, PrivilegedAccessManagementUserData hold no fields) is not written yet.";

    // Refusal: the PAM flow is not written (010 OrganizationRequestModels.cs).
    public bool CheckIfUserIsPAMAuthorizer(int customerId, int userId)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public CreatePamRequestResult CreatePrivilegedAccessManagementRequest(CreatePAMRequestData requestData)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public PrivilegedAccessManagementRequestData GetPrivilegedAccessManagementRequestData(Guid accessToken)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public PrivilegedAccessManagementUserData GetPrivilegedAccessManagementUserData(int accessUserId)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written (no request to answer for).
    public PamResponseData GetPamResponseData()
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public int EvaluateUserPermissionsToPAM(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public int RemoveUserPermissionsToPAM(int accessUserId, int groupId, int updatedBy)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public int RevokePamAccess(Guid accessToken, int revokedBy)
        => throw new NotSupportedException(PamModelsMissing);

    /// <summary>Marks the request's access as revoked (CurrentAccessStatus), by whom and when.</summary>
    public void SetPamCurrentAccessStatusRevoked(int requestId, int updatedBy)
    {
        using var db = _dbContextFactory.Value.Create();
        var row = db.PrivilegedAccessManagementRequest.FirstOrDefault(r => r.Id == requestId)
            ?? throw new InvalidOperationException("Privileged access request " + requestId + " not found.");
        row.CurrentAccessStatus = (int)PamCurrentAccessStatus.Revoked;
        row.UpdatedBy = updatedBy;
        row.UpdatedDate = DateTime.Now;
        db.SaveChanges();
    }

    // Refusal: the PAM flow is not written.
    public EntraAccessAssignmentRemovingType RemoveUserEntraAccessAssignment(int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written (no letter model or recipients).
    public int SendPrivilegedAccessCreationConfirmEmail(Guid accessTokenGuid, int userId)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written (no SMS text).
    public int SendPrivilegedAccessCreationConfirmSms(Guid accessTokenGuid, int userId)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public void PAMRequestReviewedSendNotificationsBackgroundTask(PrivilegedAccessManagementRequest request, string ipAddress)
        => throw new NotSupportedException(PamModelsMissing);

    // Refusal: the PAM flow is not written.
    public void PAMRequestCreatedSendNotificationsBackgroundTask(CreatePAMRequestData requestData, Guid accessTokenGuid, int[] pamAuthorizersIds, IList<ServicePAMShadowGroup> shadowGroups, DirectoryRole[] pimRoles, PimEligibleEntraGroup[] pimGroups)
        => throw new NotSupportedException(PamModelsMissing);

}
