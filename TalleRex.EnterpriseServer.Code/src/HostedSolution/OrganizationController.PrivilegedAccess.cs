using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Twilio.Rest.Api.V2010.Account;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;

using System.Linq;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Privileged access management: a user, confirming with a code sent by e-mail or SMS, asks for a time (seconds) in
/// shadow groups of a hosted organization's service, Entra roles and Entra groups; the customer's authorizers
/// (AuthorizerPolicy/PrivilegedAccessManagementAuthorizers) review it through the link of their letter, and an approved
/// request puts the user's PAM identity into the shadow groups and assigns the Entra roles and groups (for the time) to
/// the user's linked organization user, until it is revoked. Rows: TalleRex.EnterpriseServer.DataBase's PrivilegedAccessManagementRequest and its
/// PAMRequestShadowGroup, PamRequestEntraRoles and PamRequestEntraGroups.
/// </summary>
public partial class OrganizationController
{
    private const int PamRequestNotFound = -1;
    private const int PamRequestNotPending = -2;
    private const int PamSystemUserId = 1;

    public bool CheckIfUserIsPAMAuthorizer(int customerId, int userId)
        => PamAuthorizerIds(customerId).Contains(userId);

    /// <summary>
    /// Stores the request (pending until reviewed; its link lives PAMRequestConfirmationLinkExpirationInHours hours) with
    /// what it asks for, once the confirmation code is right. A user the policy auto-approves, or a request none of whose
    /// shadow groups, Entra roles or groups needs authorization, is granted at once; otherwise each authorizer gets the
    /// request letter with the review link.
    /// </summary>
    public CreatePamRequestResult CreatePrivilegedAccessManagementRequest(CreatePAMRequestData requestData)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "CREATE_PAM_REQUEST"))
        {
            try
            {
                var token = _dataProvider.GetGeneralAccessTokenByGuid(requestData.ConfirmationRequestToken.ToString());
                if (token == null || !string.Equals(token.TokenData, requestData.ConfirmationRequestPincode, StringComparison.InvariantCultureIgnoreCase))
                    throw new UnauthorizedAccessException("The confirmation code is wrong or has expired.");

                var shadowGroups = (requestData.ShadowGroupIds ?? []).Select(GetServicePamShadowGroup).Where(g => g != null).ToList();
                var entraRoleIds = requestData.EntraRoleIds ?? [];
                var entraGroupIds = requestData.EntraGroupIds ?? [];
                var linked = entraRoleIds.Length + entraGroupIds.Length > 0
                    ? _userController.Value.GetLinkedOrgUserByPeerId(requestData.AccessUserId) ?? throw new ItemNotFoundException("The user has no linked organization user for Entra roles and groups.")
                    : null;
                var pimRoles = linked == null ? [] : (_microsoftOnlineServicesController.Value.GetDirectoryRoleTemplates(linked.ItemId) ?? [])
                    .Where(r => entraRoleIds.Contains(r.RoleTemplateId, StringComparer.OrdinalIgnoreCase)).ToArray();
                var pimGroups = linked == null ? [] : (_microsoftOnlineServicesController.Value.GetPimEligibleGroupsForOrg(linked.ItemId) ?? [])
                    .Where(g => entraGroupIds.Contains(g.GroupId, StringComparer.OrdinalIgnoreCase)).ToArray();
                if (shadowGroups.Count + pimRoles.Length + pimGroups.Length == 0)
                    throw new ArgumentException("The request asks for no shadow group, Entra role or Entra group.", nameof(requestData));

                var required = linked == null ? new HashSet<string>()
                    : (_microsoftOnlineServicesController.Value.GetAuthorizationRequiredPimItems(linked.ItemId, PimAccessItemType.Role) ?? [])
                        .Concat(_microsoftOnlineServicesController.Value.GetAuthorizationRequiredPimItems(linked.ItemId, PimAccessItemType.Group) ?? [])
                        .Select(i => i.AccessItemId).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var policy = PamPolicy(requestData.CustomerId);
                var options = new SendActionOptions(requestData, shadowGroups, pimRoles, pimGroups, token,
                    allowAuthorizeWithoutSendingRequestForPim: !pimRoles.Any(r => required.Contains(r.RoleTemplateId)) && !pimGroups.Any(g => required.Contains(g.GroupId)),
                    allowAuthorizeWithoutSendingRequestForPam: !shadowGroups.Any(g => g.RequiredAuthentication),
                    PamAuthorizerIds(requestData.CustomerId),
                    policy?[UserSettings.PRIVILEGED_ACCESS_MANAGEMENT_AUTO_APPROVED_USERS].ToIntArray().Contains(requestData.AccessUserId) == true);
                var approveNow = options.IsUserAutoApproved || (options.AllowAuthorizeWithoutSendingRequestForPim && options.AllowAuthorizeWithoutSendingRequestForPam);
                if (!approveNow && options.PamAuthorizersIds.Length == 0)
                    throw new InvalidOperationException("No privileged access authorizers are set.");

                var accessToken = Guid.NewGuid();
                var linkHours = policy?.GetInt(UserSettings.PAM_REQUEST_CONFIRMATION_LINK_EXPIRATION_IN_HOURS, UserSettings.AuthorizerPolicy_PAMRequestConfirmationLinkExpirationInHours_DefaultValue)
                    ?? UserSettings.AuthorizerPolicy_PAMRequestConfirmationLinkExpirationInHours_DefaultValue;
                int id = _dataProvider.AddPrivilegedAccessManagementRequest(accessToken, requestData.CustomerId, requestData.AccessUserId, requestData.TimeToLeave,
                    (int)PrivilegedAccessManagementRequestStatusEnum.Pending, requestData.ReasonForElevation, requestData.IPAddress, DateTime.Now.AddHours(linkHours));
                foreach (var group in shadowGroups)
                    _dataProvider.AddPAMRequestShadowGroup(id, group.Id, group.DisplayName, group.ShadowGroup, group.RequiredAuthentication);
                if (pimRoles.Length + pimGroups.Length > 0)
                {
                    using var db = _dbContextFactory.Value.Create();
                    db.PamRequestEntraRoles.AddRange(pimRoles.Select(r => new PamRequestEntraRolesEntity { PAMRequestId = id, RoleId = r.RoleTemplateId, DisplayNameHistory = r.DisplayName ?? r.RoleTemplateId, RequiredAuthenticationHistory = required.Contains(r.RoleTemplateId) }));
                    db.PamRequestEntraGroups.AddRange(pimGroups.Select(g => new PamRequestEntraGroupsEntity { PAMRequestId = id, GroupId = g.GroupId, DisplayNameHistory = g.GroupDisplayName ?? g.GroupId, RequiredAuthenticationHistory = required.Contains(g.GroupId) }));
                    db.SaveChanges();
                }

                var request = GetPamRequest(accessToken);
                if (approveNow)
                {
                    ReviewPamRequest(request, true, options.IsUserAutoApproved ? "Approved automatically." : "No item of the request needs authorization.", PamSystemUserId, request.TimeToLeave);
                    return CreatePamRequestResult.RequestCreatedAndApproved;
                }

                SendPrivilegedAccessRequestLetters(options, request, linked);
                return CreatePamRequestResult.RequestCreated;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>The request of the review link with what it asks for, who asked, for whom and from where; null when unknown.</summary>
    public PrivilegedAccessManagementRequestData GetPrivilegedAccessManagementRequestData(Guid accessToken)
    {
        var request = GetPamRequest(accessToken);
        if (request == null)
            return null;

        var (roles, groups) = GetPamRequestEntraItems(request.Id);
        return new PrivilegedAccessManagementRequestData
        {
            Request = request,
            RequestUser = _userController.Value.GetUser(request.AccessUserId),
            Customer = _userController.Value.GetUser(request.CustomerId),
            ShadowGroups = GetPamRequestShadowGroups(request.Id),
            EntraRoles = roles,
            EntraGroups = groups,
            Location = string.IsNullOrEmpty(request.IPAddress) ? null : _serverController.Value.GetIPGelocationDataForMailTemplate(request.IPAddress)
        };
    }

    /// <summary>
    /// What the user may ask for: the shadow groups chosen for the user (UsersPAMShadowGroup), the Entra roles and groups
    /// the user is eligible for through the linked organization user, the last request and the customer's default time.
    /// </summary>
    public PrivilegedAccessManagementUserData GetPrivilegedAccessManagementUserData(int accessUserId)
    {
        var user = _userController.Value.GetUser(accessUserId);
        if (user == null)
            return null;

        var linked = _userController.Value.GetLinkedOrgUserByPeerId(accessUserId, false);
        var last = GetPamRequests(accessUserId).FirstOrDefault();
        return new PrivilegedAccessManagementUserData
        {
            AccessUserId = accessUserId,
            PAMIdentity = user.PAMIdentity,
            ShadowGroups = _userController.Value.GetUserPAMShadowGroup(accessUserId).Select(g => GetServicePamShadowGroup(g.ServicePAMShadowGroupId)).Where(g => g != null).ToList(),
            EntraRoles = _userController.Value.GetUserPimEligibleRoles(accessUserId, linked, null),
            EntraGroups = _userController.Value.GetUserPimEligibleGroups(accessUserId, linked, null, true),
            LastRequest = last == null ? null : GetPamRequest(last.AccessTokenGuid),
            DefaultTimeToLeaveHours = PamPolicy(user.OwnerId)?.GetInt(UserSettings.PRIVILEGED_ACCESS_MANAGEMENT_DEFAULT_TIME_TO_LIVE_HOURS, 1) ?? 1
        };
    }

    /// <summary>
    /// The signed-in user's last request (its review, comment, and whether its access is on), and the pending requests
    /// of the users under the user that the user may authorize (not counted when reading them fails).
    /// </summary>
    public PamResponseData GetPamResponseData()
    {
        int userId = _securityContext.User.UserId;
        var last = GetPamRequests(userId).FirstOrDefault();
        last = last == null ? null : GetPamRequest(last.AccessTokenGuid);
        var response = new PamResponseData
        {
            HasUserAccess = last?.CurrentAccessStatus == PamCurrentAccessStatus.Active,
            AccessStatus = last?.AccessStatus,
            Comment = last?.Comment
        };
        try
        {
            var pending = _serverController.Value.GetPAMRequestsPaged(null, null, null, 0, int.MaxValue, 0, (int)PrivilegedAccessManagementRequestStatusEnum.Pending, 0, null, null, 0);
            response.TotalPendingCount = (pending?.Items ?? []).Count(r => CheckIfUserIsPAMAuthorizer(r.CustomerId, userId));
            response.CountsPendingRequests = true;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning("Pending privileged access requests were not counted: " + ex.Message);
        }
        return response;
    }

    /// <summary>
    /// An authorizer of the request's customer approves (granting the access for timeToLeave seconds, else the time
    /// asked) or declines the pending request; the user and the other authorizers get the letters. 0, or -1 for an
    /// unknown request, -2 for one no longer pending.
    /// </summary>
    public int EvaluateUserPermissionsToPAM(Guid accessToken, bool isApproved, string comment, int updatedBy, int timeToLeave, string ipAddress)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, "EVALUATE_PAM_REQUEST"))
        {
            try
            {
                var request = GetPamRequest(accessToken);
                if (request == null)
                    return PamRequestNotFound;
                if (!CheckIfUserIsPAMAuthorizer(request.CustomerId, updatedBy))
                    throw new UnauthorizedAccessException(SecurityContext.PamRequestAccessDeniedMessage);
                if (request.AccessStatus != PrivilegedAccessManagementRequestStatusEnum.Pending)
                    return PamRequestNotPending;

                ReviewPamRequest(request, isApproved, comment, updatedBy, timeToLeave > 0 ? timeToLeave : request.TimeToLeave);
                SendPamReviewLetters(request, isApproved, comment, updatedBy, ipAddress);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>Takes the user's PAM identity out of the shadow group and records it in the user's access history. 0, or -1 for an unknown group.</summary>
    public int RemoveUserPermissionsToPAM(int accessUserId, int groupId, int updatedBy)
    {
        var group = GetServicePamShadowGroup(groupId);
        if (group == null)
            return PamRequestNotFound;

        var (org, accountName) = GetPamIdentityAccount(accessUserId);
        GetOrganizationProxy(org.ServiceId).DeleteObjectFromSecurityGroup(org.OrganizationId, accountName, group.ShadowGroup);
        _dataProvider.AddPrivilegedAccessManagementRequestHistory(accessUserId, groupId, group.ShadowGroup, group.DisplayName, null,
            (int)PrivilegedAccessManagementRequestHistoryActionEnum.RemovePermissionsByUser, updatedBy, _userController.Value.GetUser(updatedBy)?.GetFullName() ?? string.Empty);
        return 0;
    }

    /// <summary>Ends the active access of the request: out of its shadow groups, its Entra roles and groups removed, marked revoked. 0, or -1 / -2 for an unknown or inactive one.</summary>
    public int RevokePamAccess(Guid accessToken, int revokedBy)
    {
        var request = GetPamRequest(accessToken);
        if (request == null)
            return PamRequestNotFound;
        if (request.CurrentAccessStatus != PamCurrentAccessStatus.Active)
            return PamRequestNotPending;

        var shadowGroups = GetPamRequestShadowGroups(request.Id);
        if (shadowGroups.Count > 0)
        {
            var (org, accountName) = GetPamIdentityAccount(request.AccessUserId);
            var proxy = GetOrganizationProxy(org.ServiceId);
            foreach (var group in shadowGroups)
                proxy.DeleteObjectFromSecurityGroup(org.OrganizationId, accountName, group.ShadowGroupHistory);
        }
        var (roles, groups) = GetPamRequestEntraItems(request.Id);
        foreach (var role in roles)
            RemoveUserEntraAccessAssignment(request.AccessUserId, role.RoleId, request.Id, revokedBy, PimAccessItemType.Role);
        foreach (var group in groups)
            RemoveUserEntraAccessAssignment(request.AccessUserId, group.GroupId, request.Id, revokedBy, PimAccessItemType.Group);
        SetPamCurrentAccessStatusRevoked(request.Id, revokedBy);
        return 0;
    }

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

    /// <summary>
    /// Removes the Entra role or group assignment of the user's linked organization user. Entra does not end an
    /// assignment in its first five minutes: within them the removal waits until they have passed (After5Minutes).
    /// </summary>
    public EntraAccessAssignmentRemovingType RemoveUserEntraAccessAssignment(int accessUserId, string accessItemId, int pamRequestId, int updatedBy, PimAccessItemType accessItemType)
    {
        var linked = _userController.Value.GetLinkedOrgUserByPeerId(accessUserId) ?? throw new ItemNotFoundException("The user has no linked organization user.");
        Action remove = accessItemType == PimAccessItemType.Role
            ? () => _microsoftOnlineServicesController.Value.RemoveRoleAssignment(linked.ItemId, linked.AzureObjectId, accessItemId)
            : () => _microsoftOnlineServicesController.Value.RemoveGroupAssignment(linked.ItemId, linked.AzureObjectId, accessItemId);

        DateTime? grantedOn;
        using (var db = _dbContextFactory.Value.Create())
            grantedOn = db.PrivilegedAccessManagementRequest.Where(r => r.Id == pamRequestId).Select(r => r.UpdatedDate).FirstOrDefault();
        var wait = grantedOn.HasValue ? grantedOn.Value.AddMinutes(5) - DateTime.Now : TimeSpan.Zero;
        if (wait <= TimeSpan.Zero)
        {
            remove();
            return EntraAccessAssignmentRemovingType.Immediately;
        }
        _ = Task.Delay(wait).ContinueWith(_ => remove(), TaskScheduler.Default);
        return EntraAccessAssignmentRemovingType.After5Minutes;
    }

    /// <summary>The confirmation code of a request, kept under the token for TokenPAMCreationConfirmLifeSpan hours, to the user's e-mail. 0, or -4603 / -4604 / -4606 / -4609 as the documentation access confirmation answers.</summary>
    public int SendPrivilegedAccessCreationConfirmEmail(Guid accessTokenGuid, int userId)
        => SendPrivilegedAccessCreationConfirm(accessTokenGuid, userId, false);

    /// <summary>The confirmation code to the user's mobile phone (the secondary phone). 0, or -4603 / -4605 / -4606 / -4610.</summary>
    public int SendPrivilegedAccessCreationConfirmSms(Guid accessTokenGuid, int userId)
        => SendPrivilegedAccessCreationConfirm(accessTokenGuid, userId, true);

    public void PAMRequestReviewedSendNotificationsBackgroundTask(PrivilegedAccessManagementRequest request, string ipAddress)
        => throw new NotSupportedException("Nothing sends the reviewed-request notifications in the background: the review sends its letters itself.");

    public void PAMRequestCreatedSendNotificationsBackgroundTask(CreatePAMRequestData requestData, Guid accessTokenGuid, int[] pamAuthorizersIds, IList<ServicePAMShadowGroup> shadowGroups, DirectoryRole[] pimRoles, PimEligibleEntraGroup[] pimGroups)
        => throw new NotSupportedException("Nothing sends the created-request notifications in the background: the request's creation sends its letters itself.");

    private int SendPrivilegedAccessCreationConfirm(Guid accessTokenGuid, int userId, bool bySms)
    {
        using (_taskManager.StartTask(OrganizationTaskSource, bySms ? "SEND_PAM_CREATION_CONFIRM_SMS" : "SEND_PAM_CREATION_CONFIRM_EMAIL"))
        {
            _taskManager.WriteParameter("USER_ID", userId);
            try
            {
                var user = _userController.Value.GetUser(userId);
                if (user == null)
                    return -4603;
                if (string.IsNullOrWhiteSpace(bySms ? user.SecondaryPhone : user.Email))
                    return bySms ? -4605 : -4604;

                string pincode = GeneratePincode();
                if (_systemController.Value.GenerateGeneralAccessToken(GeneralAccessTokenTypeEnum.PrivilegedAccessCreationConfirm, accessTokenGuid, pincode) == null)
                    return -4606;

                var table = PAMRequestCreationConfirmLetterExtentions.GetModel(user, pincode).GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
                if (!bySms)
                    return _mailHelper.Value.SendMessageBasedOnTemplate(user, MailTemplates.PRIVILEGED_ACCESS_REQUEST_CREATION_CONFIRM_LETTER, user.Email, table);

                var template = _userController.Value.GetMailTemplate(user.UserId, MailTemplates.PRIVILEGED_ACCESS_REQUEST_CREATION_CONFIRM_LETTER);
                var sms = SendSms(user.SecondaryPhone, _packageController.Value.EvaluateTemplate(template.SmsBody, table), user.Country);
                if (sms.Status == MessageResource.StatusEnum.Failed || sms.Status == MessageResource.StatusEnum.Undelivered)
                    throw new InvalidOperationException(sms.ErrorMessage ?? "The SMS was not delivered: " + sms.Status);
                return 0;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return bySms ? -4610 : -4609;
            }
        }
    }

    /// <summary>Grants (approved) the request's access and writes its review: status, comment, who and when, the time granted.</summary>
    private void ReviewPamRequest(PrivilegedAccessManagementRequest request, bool isApproved, string comment, int updatedBy, int timeToLeave)
    {
        request.TimeToLeave = timeToLeave;
        if (isApproved)
            GrantPamAccess(request);

        using var db = _dbContextFactory.Value.Create();
        var row = db.PrivilegedAccessManagementRequest.First(r => r.Id == request.Id);
        row.AccessStatus = (int)(isApproved ? PrivilegedAccessManagementRequestStatusEnum.Approved : PrivilegedAccessManagementRequestStatusEnum.Declined);
        if (isApproved)
            row.CurrentAccessStatus = (int)PamCurrentAccessStatus.Active;
        row.TimeToLeave = timeToLeave;
        row.Comment = comment;
        row.UpdatedBy = updatedBy;
        row.UpdatedDate = DateTime.Now;
        db.SaveChanges();
    }

    private void GrantPamAccess(PrivilegedAccessManagementRequest request)
    {
        var shadowGroups = GetPamRequestShadowGroups(request.Id);
        if (shadowGroups.Count > 0)
        {
            var (org, accountName) = GetPamIdentityAccount(request.AccessUserId);
            var proxy = GetOrganizationProxy(org.ServiceId);
            foreach (var group in shadowGroups)
                proxy.AddObjectToSecurityGroup(org.OrganizationId, accountName, group.ShadowGroupHistory);
        }

        var (roles, groups) = GetPamRequestEntraItems(request.Id);
        if (roles.Count + groups.Count == 0)
            return;
        var linked = _userController.Value.GetLinkedOrgUserByPeerId(request.AccessUserId) ?? throw new ItemNotFoundException("The user has no linked organization user.");
        var start = DateTimeOffset.Now;
        var end = start.AddSeconds(request.TimeToLeave);
        foreach (var role in roles)
            _microsoftOnlineServicesController.Value.CreateRoleAssignment(linked.ItemId, linked.AzureObjectId, role.RoleId, request.ReasonForElevation, start, end);
        foreach (var group in groups)
            _microsoftOnlineServicesController.Value.CreateGroupAssignment(linked.ItemId, linked.AzureObjectId, group.GroupId, request.ReasonForElevation, start, end);
    }

    /// <summary>Each authorizer with an address gets the request letter (in the customer's template) with the review link and the asking address's place.</summary>
    private void SendPrivilegedAccessRequestLetters(SendActionOptions options, PrivilegedAccessManagementRequest request, ExchangeAccount linked)
    {
        var data = options.RequestData;
        var link = string.IsNullOrEmpty(data.ConfirmPageUrl) ? null
            : data.ConfirmPageUrl + (data.ConfirmPageUrl.Contains('?') ? "&" : "?") + "AccessToken=" + request.AccessTokenGuid;
        var sent = new SentPrivilegedAccessRequestOptions
        {
            Customer = _userController.Value.GetUser(data.CustomerId),
            RequestUser = _userController.Value.GetUser(data.AccessUserId),
            ConfirmationLink = link,
            ReasonForElevation = data.ReasonForElevation,
            Location = string.IsNullOrEmpty(data.IPAddress) ? null : _serverController.Value.GetIPGelocationDataForMailTemplate(data.IPAddress),
            ShadowGroups = options.ShadowGroups,
            PimRoles = options.PimRoles,
            PimGroups = options.PimGroups,
            LinkedOrgUser = linked
        };
        foreach (var authorizerId in options.PamAuthorizersIds)
        {
            var authorizer = _userController.Value.GetUser(authorizerId);
            if (string.IsNullOrEmpty(authorizer?.Email))
            {
                _taskManager.WriteWarning("Privileged access authorizer " + authorizerId + " has no e-mail address.");
                continue;
            }
            sent.AuthorizerUserId = authorizerId;
            var model = PrivilegedAccessRequestLetterExtentions.GetModel(authorizer, sent.RequestUser, sent.ConfirmationLink, sent.ReasonForElevation, sent.Location,
                sent.ShadowGroups, sent.PimRoles, sent.PimGroups, sent.LinkedOrgUser);
            var table = model.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
            _mailHelper.Value.SendMessageWithMapImageAttachment(sent.Customer ?? authorizer, MailTemplates.PRIVILEGED_ACCESS_REQUEST_LETTER, authorizer.Email,
                sent.Location?.MapImageAttachment, sent.Location?.MapImage, table);
        }
    }

    /// <summary>The review to the user who asked, and to the customer's other authorizers with the reviewer's address and its place.</summary>
    private void SendPamReviewLetters(PrivilegedAccessManagementRequest request, bool isApproved, string comment, int reviewerId, string ipAddress)
    {
        var customer = _userController.Value.GetUser(request.CustomerId);
        var requestUser = _userController.Value.GetUser(request.AccessUserId);
        var groups = GetPamRequestShadowGroups(request.Id).Select(g => g.DisplayNameHistory).ToArray();
        var (entraRoles, entraGroups) = GetPamRequestEntraItems(request.Id);
        var roleNames = entraRoles.Select(r => r.DisplayNameHistory).ToArray();
        var groupNames = entraGroups.Select(g => g.DisplayNameHistory).ToArray();

        if (!string.IsNullOrEmpty(requestUser?.Email))
        {
            var reply = PrivilegedAccessRequestReplyLetterExtentions.GetModel(requestUser, comment, isApproved, groups, roleNames, groupNames);
            _mailHelper.Value.SendMessageBasedOnTemplate(customer ?? requestUser, MailTemplates.PRIVILEGED_ACCESS_REQUEST_REPLY_LETTER, requestUser.Email,
                reply.GetTemplateHashtable(_userController.Value, (IOrganizationController)this));
        }

        var reviewer = _userController.Value.GetUser(reviewerId);
        var location = string.IsNullOrEmpty(ipAddress) ? null : _serverController.Value.GetIPGelocationDataForMailTemplate(ipAddress);
        foreach (var authorizerId in PamAuthorizerIds(request.CustomerId).Where(id => id != reviewerId))
        {
            var authorizer = _userController.Value.GetUser(authorizerId);
            if (string.IsNullOrEmpty(authorizer?.Email))
                continue;
            var letter = new PAMRequestReviewedAuthorizerLetter
            {
                User = authorizer, RequestUser = requestUser, AuthorizerUser = reviewer, IsApproved = isApproved, Comments = comment,
                Groups = groups, EntraRoles = roleNames, EntraGroups = groupNames, IP = ipAddress ?? string.Empty, Location = location
            };
            _mailHelper.Value.SendMessageWithMapImageAttachment(customer ?? authorizer, MailTemplates.PRIVILEGED_ACCESS_REQUEST_REVIEWED_AUTHORIZER_LETTER, authorizer.Email,
                location?.MapImageAttachment, location?.MapImage, letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this));
        }
    }

    private UserSettings PamPolicy(int customerId) => _userController.Value.GetUserSettings(customerId, UserSettings.AUTHORIZER_POLICY);

    private int[] PamAuthorizerIds(int customerId) => PamPolicy(customerId)?[UserSettings.PRIVILEGED_ACCESS_MANAGEMENT_AUTHORIZERS].ToIntArray() ?? [];

    private PrivilegedAccessManagementRequest GetPamRequest(Guid accessToken)
        => ObjectUtils.FillObjectFromDataReader<PrivilegedAccessManagementRequest>(_dataProvider.GetPrivilegedAccessManagementRequestByGuid(accessToken));

    private List<PrivilegedAccessManagementRequest> GetPamRequests(int accessUserId)
    {
        // The user's requests, the newest first, over the PrivilegedAccessManagementRequest set (Migration4381 drops
        // the GetPrivilegedAccessManagementRequestByAccessUserId procedure).
        using var db = _dbContextFactory.Value.Create();
        return Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions.AsNoTracking(db.PrivilegedAccessManagementRequest)
            .Where(r => r.AccessUserId == accessUserId).OrderByDescending(r => r.CreatedDate).ToList()
            .Select(EsMapper.ToPrivilegedAccessManagementRequest).ToList();
    }

    private ServicePAMShadowGroup GetServicePamShadowGroup(int groupId)
        => ObjectUtils.FillObjectFromDataReader<ServicePAMShadowGroup>(_dataProvider.GetServicePAMShadowGroupById(groupId));

    private List<PamRequestShadowGroup> GetPamRequestShadowGroups(int requestId)
        => ObjectUtils.CreateListFromDataReader<PamRequestShadowGroup>(_dataProvider.GetPAMRequestShadowGroup(requestId));

    private (List<PamRequestEntraRole> Roles, List<PamRequestEntraGroup> Groups) GetPamRequestEntraItems(int requestId)
    {
        using var db = _dbContextFactory.Value.Create();
        return (db.PamRequestEntraRoles.Where(r => r.PAMRequestId == requestId).ToList().Select(EsMapper.ToPamRequestEntraRole).ToList(),
            db.PamRequestEntraGroups.Where(g => g.PAMRequestId == requestId).ToList().Select(EsMapper.ToPamRequestEntraGroup).ToList());
    }

    /// <summary>The organization and account of the user's PAM identity (a user principal name of a hosted organization), which the shadow groups take.</summary>
    private (Organization Org, string AccountName) GetPamIdentityAccount(int accessUserId)
    {
        var identity = _userController.Value.GetUser(accessUserId)?.PAMIdentity;
        var account = string.IsNullOrEmpty(identity) ? null : GetAccountByUserPrincipalName(identity);
        var org = account == null ? null : GetOrganization(account.ItemId);
        if (org == null)
            throw new ItemNotFoundException("The user's PAM identity '" + identity + "' is no account of a hosted organization.");
        return (org, account.AccountName);
    }
}
