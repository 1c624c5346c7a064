/*
 * Sends skillset-update emails (decision letters, self-assessment invitations and overdue reports)
 * from mail templates, and works out which peers are tracked for self-assessment and which are
 * overdue. Each public sender loads its template and returns false when the template is missing or
 * disabled. SendTemplate then fills the subject from raw values and the HTML body from
 * HTML-encoded values. Peer status combines a reassessment window from the admin's policy
 * settings, ConnectWise member emails, per-peer inclusion settings and last self-assessment dates.
 * Self-assessment entry points first call EnsureIncludedInSelfAssessment, which throws unless the
 * caller is an included peer of the account. Proof files go in a Teams channel folder tree of a
 * root folder and one folder per peer.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Base.Access;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using ConnectWiseProxy.GeneratedProxy;
using Task = System.Threading.Tasks.Task;
using System.Collections.Immutable;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using System.Collections.Concurrent;
using TalleRex.Base;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions;

public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
{
    #region Decision Notifications

    /// <summary>
    /// Sends two independent batches: first the peer's decision letter, then status letters to the
    /// other authorizers. Each batch has its own try/catch, so a failure mailing the peer still
    /// lets authorizers be notified. Errors are only logged and never reach the caller that
    /// recorded the decision.
    /// </summary>
    private void SendDecisionNotifications(int userId, SkillsetUpdateRequest request, bool isApproved, int actingAuthorizerPeerId, string actingAuthorizerName)
    {
        try
        {
            MailTemplateItem peerTemplate = _userController.GetMailTemplate(1, nameof(SkillsetUpdateRequestDecisionForPeerLetter));
            // The peer letter is skipped when the template is missing or disabled, or when the
            // request carries no peer email.
            if (peerTemplate != null && peerTemplate.Enable && !string.IsNullOrEmpty(request.PeerEmail))
            {
                // The user is fetched only for the first name. An unknown user gives an empty
                // first name rather than an exception.
                UserInfo peer = _userController.GetUser(request.PeerId);
                var model = new SkillsetUpdateRequestDecisionForPeerLetter
                {
                    PeerUserFirstName = peer?.FirstName ?? string.Empty,
                    IsApproved = isApproved,
                    ReviewerFullName = actingAuthorizerName,
                    AuthorizerComment = request.DecisionComment ?? string.Empty
                };
                SendTemplate(peerTemplate, model, request.PeerEmail);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Failed to send Skillset Update Request decision notification to peer.");
        }

        try
        {
            // Drops the authorizer who made the decision, so that person gets no status email
            // about it. Example: authorizers "5,7" with acting id 5 leaves only user 7 to be
            // mailed.
            List<UserInfo> authorizers = GetSkillsetUpdateAuthorizers(userId).Where(a => a.UserId != actingAuthorizerPeerId).ToList();
            // Returns before the template lookup when nobody else needs notifying.
            if (authorizers.Count == 0) return;

            MailTemplateItem statusTemplate = _userController.GetMailTemplate(1, nameof(SkillsetUpdateRequestApprovalStatusForAuthorizersLetter));

            if (statusTemplate == null || !statusTemplate.Enable) return;

            foreach (UserInfo authorizer in authorizers)
            {
                var model = new SkillsetUpdateRequestApprovalStatusForAuthorizersLetter
                {
                    AuthorizerFirstName = authorizer.FirstName,
                    PeerUserFullName = request.PeerName,
                    PeerUserEmail = request.PeerEmail,
                    ReviewerFullName = actingAuthorizerName,
                    IsApproved = isApproved,
                    AuthorizerComment = request.DecisionComment ?? string.Empty
                };

                // The send result is ignored. GetSkillsetUpdateAuthorizers only returns users with
                // a non-empty email, so each listed authorizer reaches the mail helper.
                SendTemplate(statusTemplate, model, authorizer.Email);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Failed to send Skillset Update Request status notifications to authorizers.");
        }
    }


    /// <summary>
    /// Returns true only when the send result is 0. It returns false when the template is missing
    /// or disabled, when the peer has no email (SendTemplate gives -1), or when the mail helper
    /// returns any other non-zero value.
    /// </summary>
    public bool SendSelfAssessmentInvitation(UserInfo peer)
    {
        MailTemplateItem template = _userController.GetMailTemplate(1, nameof(SkillsetUpdateRequestInvitationLetter));
        if (template == null || !template.Enable)
        {
            _taskManager.Write(
                $"Mail template '{nameof(SkillsetUpdateRequestInvitationLetter)}' is disabled - no invitation sent to {peer.Email}");
            return false;
        }

        var model = new SkillsetUpdateRequestInvitationLetter
        {
            PeerUserFirstName = peer.FirstName ?? string.Empty,
            PeerUserUsername = peer.Username ?? string.Empty,
            PublicLink = BuildSelfAssessLink(peer)
        };

        return SendTemplate(template, model, peer.Email) == 0;
    }

    /// <summary>
    /// The caller builds the model, and the return follows the same rule as
    /// SendSelfAssessmentInvitation: true only on a 0 send result.
    /// </summary>
    public bool SendSelfAssessmentOverdueReport(string emailTo, SkillsetSelfAssessmentOverdueReportLetter model)
    {
        MailTemplateItem template = _userController.GetMailTemplate(1, nameof(SkillsetSelfAssessmentOverdueReportLetter));
        if (template == null || !template.Enable)
        {
            _taskManager.Write(
                $"Mail template '{nameof(SkillsetSelfAssessmentOverdueReportLetter)}' is disabled - no report sent to {emailTo}");
            return false;
        }

        return SendTemplate(template, model, emailTo) == 0;
    }

    /// <summary>
    /// Returns -1 without evaluating anything when there is no recipient. Otherwise it returns the
    /// mail helper's result, which callers treat as success only when it is 0.
    /// </summary>
    private int SendTemplate<T>(MailTemplateItem template, T model, string emailTo)
        where T : StatementModel
    {
        if (string.IsNullOrEmpty(emailTo))
            return -1;

        // Falls back to user id 1 for the CSS and footer settings when the security context has no
        // user.
        var userId = _securityContext.User?.UserId ?? 1;
        TemplateHashtable templateValues = model.GetTemplateHashtable(_userController, _organizationController);
        var cssSettings = _userController.GetUserGlobalMailCSSSettings(userId);
        var (footerMessage, footerHtml) = _userController.GetUserGlobalMailFooterSettings(userId);

        // The subject is built from the unencoded values. HTML-encoding them would put entity text
        // such as &amp; into a plain-text subject.
        string subject = _packageController.EvaluateTemplate(template.Subject, templateValues);

        // The body uses encoded copies, so text such as a decision comment "A & <B>" appears as
        // literal text ("A &amp; &lt;B&gt;") instead of being read as markup.
        TemplateHashtable safeTemplateValues = HtmlEncodeTextValues(templateValues);
        // The footer is assigned after encoding, so it is inserted into the body unencoded.
        safeTemplateValues["GlobalFooter"] = footerMessage;

        string html = _packageController.EvaluateTemplate(template.HtmlBody, safeTemplateValues);

        return _mailHelper.SendMessage(
            template.From,
            emailTo,
            template.CC,
            subject,
            html,
            cssSettings,
            template.Priority,
            true,
            null,
            null,
            footerMessage,
            footerHtml);
    }

    internal TemplateHashtable HtmlEncodeTextValues(TemplateHashtable values)
    {
        return HtmlEncodeTextValues(values, _userController, _organizationController);
    }

    /// <summary>
    /// Builds a new hashtable and leaves the input untouched. Keys carry over unchanged. Only
    /// string values are HTML-encoded; every other value is assigned as is.
    /// </summary>
    internal static TemplateHashtable HtmlEncodeTextValues(
        TemplateHashtable values,
        IUserController userController,
        IOrganizationController organizationController)
    {
        var encoded = new TemplateHashtable(userController, organizationController);
        foreach (DictionaryEntry item in values)
        {
            encoded[item.Key] = item.Value is string s ? WebUtility.HtmlEncode(s) : item.Value;
        }

        return encoded;
    }

    /// <summary>
    /// Reads a comma-separated list of authorizer peer ids from the account's policy setting, and
    /// returns an empty list when the setting is absent or blank. Example: " 5, x,5,,9 " yields ids
    /// 5 and 9. The empty entry is removed, "x" fails to parse and the second 5 is a duplicate.
    /// Each id is then looked up, and users that are missing or have no email are dropped. List
    /// order is kept.
    /// </summary>
    public List<UserInfo> GetSkillsetUpdateAuthorizers(int userId)
    {
        UserSettings policySettings = _userController.GetUserSettings(userId, UserSettings.SKILLSET_UPDATE_POLICY);
        var authorizerPeerIds = policySettings?[UserSettings.SKILLSET_UPDATE_AUTHORIZER_PEER];
        if (string.IsNullOrEmpty(authorizerPeerIds))
        {
            return [];
        }

        var result = new List<UserInfo>();
        var seen = new HashSet<int>();
        var idParts = authorizerPeerIds.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        foreach (string part in idParts)
        {
            // seen.Add returns false for an id already processed, so duplicates are skipped along
            // with unparsable entries.
            if (!int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int authorizerPeerId)
                || !seen.Add(authorizerPeerId))
            {
                continue;
            }

            UserInfoInternal peer = _userController.GetUser(authorizerPeerId);
            if (peer != null && !string.IsNullOrEmpty(peer.Email))
            {
                result.Add(peer);
            }
        }

        return result;
    }

    private string BuildReviewLink(int userId, int requestId)
    {
        string baseUrl = _checkInApprovalService.GetPortalUrl();
        // The portal URL is used as returned, followed by the route and query. Example: userId 3
        // and request 42 give "...?userId=3&id=42".
        return $"{baseUrl}{ReviewPageRoute}?userId={userId}&id={requestId}";
    }

    private string BuildSelfAssessLink(UserInfo peer)
    {
        string baseUrl = _checkInApprovalService.GetPortalUrl();
        // Invariant-culture formatting keeps the integer ids free of culture-specific characters
        // in the URL.
        return string.Create(CultureInfo.InvariantCulture, $"{baseUrl}{SelfAssessPageRoute}?userId={peer.OwnerId}&peerId={peer.UserId}");
    }

    /// <summary>
    /// The window comes from the admin account's policy settings, not from the account being
    /// checked. It is null when the setting is absent, non-numeric, zero or negative.
    /// </summary>
    public int? GetReassessmentWindowDays()
    {
        UserSettings policySettings = _userController.GetUserSettings(SecurityContext.AdminId, UserSettings.SKILLSET_UPDATE_POLICY);
        return ParseReassessmentWindowDays(policySettings?[UserSettings.SKILLSET_UPDATE_REASSESSMENT_WINDOW_DAYS]);
    }

    /// <summary>
    /// Only users flagged IsPeer are considered, evaluated against the current UTC time.
    /// </summary>
    public async Task<List<PeerSelfAssessmentStatus>> GetPeerSelfAssessmentStatusesAsync(int userId)
    {
        List<UserInfo> peers = _userController
            .GetUserPeers(userId)
            .Where(peer => peer.IsPeer)
            .ToList();

        return await GetPeerSelfAssessmentStatusesAsync(peers, DateTime.UtcNow);
    }

    private async Task<List<PeerSelfAssessmentStatus>> GetPeerSelfAssessmentStatusesAsync(List<UserInfo> peers, DateTime nowUtc)
    {
        // An empty peer list returns before any settings, ConnectWise or date lookups.
        if (peers.Count == 0)
        {
            return [];
        }

        int? windowDays = GetReassessmentWindowDays();
        // ConnectWise emails are fetched only when some peer has owner id 1, because
        // QualifiesForSelfAssessment requires that owner id anyway. Otherwise an empty
        // case-insensitive set stands in.
        HashSet<string> memberEmails = peers.Any(peer => peer.OwnerId == 1)
            ? await GetConnectWiseMemberEmailsAsync()
            : new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Last dates are fetched in one call for all peer ids. A peer missing from the result gets
        // a null last date below.
        Dictionary<int, DateTime> lastDates = await GetLastSelfAssessmentDatesAsync(peers.Select(peer => peer.UserId).ToList());

        return peers.Select(peer =>
        {
            // The inclusion setting is read only for peers with owner id 1. All other peers count
            // as not included.
            bool isIncluded = peer.OwnerId == 1 && IsIncludedInSelfAssessment(peer.UserId);
            bool isTracked = IsTrackedForSelfAssessment(QualifiesForSelfAssessment(peer, memberEmails), isIncluded);
            DateTime? lastDate = lastDates.TryGetValue(peer.UserId, out DateTime value) ? value : null;
            (bool isOverdue, int? daysOverdue) = EvaluateOverdue(isTracked, lastDate, windowDays, nowUtc);
            return new PeerSelfAssessmentStatus
            {
                PeerId = peer.UserId,
                IsTracked = isTracked,
                IsIncluded = isIncluded,
                LastSelfAssessmentDateUtc = lastDate,
                IsOverdue = isOverdue,
                DaysOverdue = daysOverdue
            };
        }).ToList();
    }

    internal static bool IsTrackedForSelfAssessment(bool qualifies, bool isIncluded)
    {
        return qualifies && isIncluded;
    }

    internal static bool QualifiesForSelfAssessment(UserInfo peer, ISet<string> memberEmails)
    {
        return peer.OwnerId == 1
               && !string.IsNullOrWhiteSpace(peer.Email)
               && memberEmails.Contains(peer.Email.Trim());
    }

    /// <summary>
    /// Untracked peers, or a missing or non-positive window, are never overdue. A tracked peer with
    /// no recorded date is overdue with an unknown day count. Otherwise the result is the days past
    /// the window, rounded up. Example: window 30 and last date 31.5 days ago give an overshoot of
    /// 1.5, so (true, 2). Exactly 30 days gives an overshoot of 0 and is not overdue.
    /// </summary>
    internal static (bool isOverdue, int? daysOverdue) EvaluateOverdue(
        bool isTracked, DateTime? lastDateUtc, int? windowDays, DateTime nowUtc)
    {
        if (!isTracked || windowDays is null or <= 0)
        {
            return (false, null);
        }

        if (lastDateUtc is null)
        {
            return (true, null);
        }

        double overshootDays = (nowUtc - lastDateUtc.Value).TotalDays - windowDays.Value;
        if (overshootDays <= 0)
        {
            return (false, null);
        }

        return (true, (int)Math.Ceiling(overshootDays));
    }

    /// <summary>
    /// Examples: "14" gives 14; "0", "-3", "abc" and null all give null.
    /// </summary>
    internal static int? ParseReassessmentWindowDays(string value)
    {
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int days) && days > 0
            ? days
            : null;
    }

    /// <summary>
    /// A missing settings object or a null settings array counts as not included, without calling
    /// GetBool.
    /// </summary>
    private bool IsIncludedInSelfAssessment(int peerId)
    {
        UserSettings settings = _userController.GetUserSettings(peerId, UserSettings.INCLUDE_IN_SKILLSET_SELF_ASSESSMENT);
        return settings?.SettingsArray != null
               && settings.GetBool(UserSettings.INCLUDE_IN_SKILLSET_SELF_ASSESSMENT);
    }

    /// <summary>
    /// The emails of every member of the ConnectWise system company - the member peers self-assessment reports on.
    /// </summary>
    private async Task<HashSet<string>> GetConnectWiseMemberEmailsAsync()
    {
        var emails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // With the integration disabled the set stays empty, so no peer qualifies and none is
        // tracked or overdue.
        if (!_connectWisePolicy.Value.IsConnectWiseIntegrationEnabled())
        {
            return emails;
        }

        var members = await _connectWiseController.GetConnectWiseApiClient().GetAllSystemMemberEmails();
        foreach (Member member in members)
        {
            // Any of a member's four email fields can match a peer. Blank fields are skipped.
            foreach (string value in new[]
                     {
                         member.PrimaryEmail,
                         member.OfficeEmail,
                         member.MobileEmail,
                         member.HomeEmail
                     })
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    emails.Add(value.Trim());
                }
            }
        }

        return emails;
    }

    public bool IsCallerIncludedInSelfAssessment()
    {
        // With no user in the security context the id becomes -1, which the check below turns into
        // false.
        var callerId = _securityContext.User?.UserId ?? -1;
        if (callerId <= 0)
        {
            return false;
        }

        UserInfoInternal caller = _userController.GetUser(callerId);
        return caller != null && caller.IsPeer && IsIncludedInSelfAssessment(caller.UserId);
    }

    /// <summary>
    /// Throws BasePanelException with the refusal text. The self-assessment get, submit and upload
    /// methods call this first.
    /// </summary>
    internal void EnsureIncludedInSelfAssessment(int userId)
    {
        var callerId = _securityContext.User?.UserId ?? -1;
        UserInfoInternal caller = callerId > 0 ? _userController.GetUser(callerId) : null;
        bool callerIsIncluded = caller != null && caller.IsPeer && IsIncludedInSelfAssessment(caller.UserId);

        if (GetSelfAssessmentRefusal(caller, callerIsIncluded, userId) is { } refusal)
        {
            throw new BasePanelException(refusal);
        }
    }

    /// <summary>
    /// Returns null when the caller is allowed. The inclusion check runs first, so a non-included
    /// caller from another account gets NotIncludedRefusal rather than OtherAccountRefusal.
    /// </summary>
    internal static string GetSelfAssessmentRefusal(UserInfo caller, bool callerIsIncluded, int userId)
    {
        if (caller == null || !caller.IsPeer || !callerIsIncluded)
        {
            return NotIncludedRefusal;
        }

        if (caller.OwnerId != userId)
        {
            return OtherAccountRefusal;
        }

        return null;
    }

    /// <summary>
    /// Definitions, certifications and proof availability are filled for every allowed caller.
    /// Current skills and certification ids are added only when the caller resolves to a
    /// ConnectWise member identifier. Otherwise IsConnectWiseMember is false and those properties
    /// keep their defaults.
    /// </summary>
    public async Task<SkillsetSelfAssessment> GetSelfAssessmentAsync(int userId)
    {
        EnsureIncludedInSelfAssessment(userId);

        var result = new SkillsetSelfAssessment
        {
            SkillsetDefinitions = GetSkillsetDefinitions(userId),
            Certifications = GetCertifications(userId),
            ProofUploadAvailable = GetProofFolderId(userId) != null
        };

        var identifier = ResolveCallerMemberIdentifier();
        result.IsConnectWiseMember = identifier != null;
        if (identifier == null)
        {
            return result;
        }

        UserSkills currentSkills = await GetUserSkillsAsync(userId, identifier);
        // A null skill list becomes an empty list.
        result.CurrentSkills = currentSkills.Skills ?? [];

        List<UserCertificationAssignment> currentCertifications = await GetUserCertificationsAsync(userId, identifier);
        result.CurrentCertificationIds = currentCertifications.Select(cert => cert.CertificationId).ToList();

        return result;
    }

    public async Task<int> SubmitSelfAssessmentAsync(int userId, SkillsetUpdateRequest request)
    {
        EnsureIncludedInSelfAssessment(userId);

        // skillset self-assessment is strictly for the caller evaluating themselves
        request.PeerId = _securityContext.User.UserId;
        // Reaching this line means the guard passed, and the guard refuses a null user, so
        // _securityContext.User was non-null above.
        return await SubmitSkillsetUpdateRequestAsync(userId, request);
    }

    public async Task<TeamChannelDocumentExt> UploadSelfAssessmentProofAsync(int userId, int requestId, string fileName, byte[] buffer)
    {
        EnsureIncludedInSelfAssessment(userId);

        // The request is loaded for this account. The checks below apply to it after the guard has
        // passed.
        SkillsetUpdateRequest request = await GetSkillsetUpdateRequestAsync(userId, requestId);

        // _securityContext.User is non-null here for the same reason as in
        // SubmitSelfAssessmentAsync: the guard refuses a null user.
        if (request.PeerId != _securityContext.User.UserId)
        {
            throw new BasePanelException("Proof files can only be added to your own skillset update request.");
        }

        // The status must equal the literal "Pending" exactly; the comparison is case-sensitive.
        if (request.Status != "Pending")
        {
            throw new InvalidOperationException("Proof files can only be added to a Pending request.");
        }

        var rootFolderId = GetProofFolderId(userId)
                           ?? throw new InvalidOperationException("No Teams channel is configured to store proof files.");

        IDocumentsController documents = _documentsController.Value;
        // Get-or-create at each level. The first upload for a peer builds the root and peer
        // folders, and later uploads reuse them.
        TeamChannelDocumentExt rootFolder = await documents.GetFolder(userId, rootFolderId, ProofRootFolderName)
                                            ?? await documents.CreateFolder(userId, rootFolderId, ProofRootFolderName);

        string peerFolderName = BuildProofFolderName(request.PeerName);
        TeamChannelDocumentExt peerFolder
            = await documents.GetFolder(userId, rootFolder.DriveItemId, peerFolderName)
              ?? await documents.CreateFolder(userId, rootFolder.DriveItemId, peerFolderName);

        // The Rename conflict behaviour keeps an existing file with the same name instead of
        // replacing it.
        return await documents.UploadTeamsChannelDocument(
            userId, peerFolder.DriveItemId, fileName, buffer, DriveItemConflictBehavior.Rename);
    }

    /// <summary>
    /// Read-only counterpart of the upload: it never creates folders. Any missing piece (peer name,
    /// configured folder id, root folder or peer folder) gives an empty array.
    /// </summary>
    public async Task<TeamChannelDocumentExt[]> GetSkillsetUpdateRequestProofDocumentsAsync(int userId, int requestId)
    {
        SkillsetUpdateRequest request = await GetSkillsetUpdateRequestAsync(userId, requestId);

        // A blank name cannot locate a peer folder, and a null name would fail inside
        // BuildProofFolderName.
        if (string.IsNullOrWhiteSpace(request.PeerName))
        {
            return [];
        }

        var rootFolderId = GetProofFolderId(userId);
        if (rootFolderId == null)
        {
            return [];
        }

        IDocumentsController documents = _documentsController.Value;
        TeamChannelDocumentExt rootFolder = await documents.GetFolder(userId, rootFolderId, ProofRootFolderName);
        if (rootFolder == null)
        {
            return [];
        }

        TeamChannelDocumentExt peerFolder = await documents.GetFolder(
            userId, rootFolder.DriveItemId, BuildProofFolderName(request.PeerName));
        if (peerFolder == null)
        {
            return [];
        }

        return await documents.GetTeamsChannelDocuments(userId, peerFolder.DriveItemId);
    }
    #endregion

    #region Governance

    /// <summary>
    /// Resolves who is acting on a request: the authenticated caller when there is one,
    /// otherwise the peer id and name passed in.
    /// </summary>
    private (int peerId, string name) ResolveDecidedBy(int decidedByPeerId, string decidedByName)
    {
        var callerId = _securityContext.User?.UserId ?? -1;
        UserInfoInternal caller = callerId > 0 ? _userController.GetUser(callerId) : null;
        if (caller != null)
        {
            // Trimming removes the stray space when a name part is empty. Example: "Ann" with an
            // empty last name gives "Ann".
            return (caller.UserId, $"{caller.FirstName} {caller.LastName}".Trim());
        }

        return (decidedByPeerId, decidedByName);
    }

    public void EnsureCanReviewSkillsetUpdateRequests(int userId, RoleAccessType policiesAccess)
    {
        // portal admins have PERM_POLICIES; everyone else must be listed as an Authorizer
        if (_securityContext.HasPeerPerm(PeerPerm.PERM_POLICIES, policiesAccess))
        {
            return;
        }

        // The authorizer list comes from the userId account's policy, but the caller's own id is
        // what gets checked against it. If the caller has neither the permission nor a listing,
        // the method throws.
        UserSettings policySettings = _userController.GetUserSettings(userId, UserSettings.SKILLSET_UPDATE_POLICY);
        if (IsAuthorizer(policySettings?[UserSettings.SKILLSET_UPDATE_AUTHORIZER_PEER], _securityContext.User.UserId))
        {
            return;
        }

        throw new BasePanelException("Only peers listed as Skillset Update Authorizers on the Skillset Definitions policy can review skillset update requests.");
    }

    /// <summary>
    /// Example: "3, 8,x" with peerId 8 gives true. Entries that fail to parse are ignored, and a
    /// null or empty list gives false.
    /// </summary>
    internal static bool IsAuthorizer(string authorizerPeerIds, int peerId)
    {
        if (string.IsNullOrEmpty(authorizerPeerIds))
        {
            return false;
        }

        return authorizerPeerIds.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Any(part => int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id) && id == peerId);
    }

    /// <summary>
    /// Strips every character the platform disallows in file names. Example: "Ann/Lee" becomes
    /// "AnnLee". Upload and lookup both use this method, so they resolve the same folder name.
    /// </summary>
    internal static string BuildProofFolderName(string peerName)
    {
        foreach (char invalidChar in Path.GetInvalidFileNameChars())
        {
            peerName = peerName.Replace(invalidChar.ToString(), string.Empty);
        }

        return peerName;
    }
    #endregion
}
