/*
 * Exposes the server's email-triage operations as client calls, each a thin wrapper that posts one
 * request body to a route under "esEmailTriage/" and unwraps the reply. Every operation comes as a
 * pair: a blocking method that runs the task through AsyncHelpers.RunSync and an async method that
 * awaits it, and both send the same route and body. Each reply is checked through IsSuccess; a
 * failed reply is turned into the exception from GetException and thrown, otherwise only Data is
 * handed back. The class holds no fields of its own, and no method here calls another, though many
 * actions carry an approvalId that the approval methods also take.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.GuardedActions;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Client proxy whose members all follow one shape: build the route with
    /// EnviromentHelper.GetUri, post an anonymous object (or a bare int) through the inherited
    /// SendPostRequestAsync with the flag true, then throw or return. Every call passes that same
    /// true flag, so changing it in one member but not its twin makes the blocking and async forms
    /// behave differently.
    /// </summary>
    public class esEmailTriage : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Blocking form of the approval request. All five values go into the body unchanged: a
        /// null summary or target is sent as null, and a null ticketId stays null rather than
        /// becoming 0.
        /// </summary>
        public EmailActionApprovalRequestResult RequestEmailActionApproval(
            int itemId, string action, string target, string summary, int? ticketId)
        {
            // RunSync blocks the calling thread until the posted task finishes. The member names
            // of the anonymous object become the body's field names, so renaming one (for example
            // ticketId to ticket) changes what the endpoint receives even though the C# still
            // compiles.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalRequestResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RequestEmailActionApproval"),
                    new
                    {
                        itemId = itemId,
                        action = action,
                        target = target,
                        summary = summary,
                        ticketId = ticketId
                    },
                    true));

            // A failed reply never reaches the caller as data: the exception built from the reply
            // is thrown here, so callers must catch rather than test a return value for failure.
            if (!result.IsSuccess)
                throw result.GetException();

            // Only the payload is returned; the success flag and any message on the wrapper are
            // dropped once the check above has passed.
            return result.Data;
        }

        /// <summary>
        /// Async twin of RequestEmailActionApproval; it posts the identical route and body, so a
        /// change to the fields must be made in both members.
        /// </summary>
        public async Task<EmailActionApprovalRequestResult> RequestEmailActionApprovalAsync(
            int itemId, string action, string target, string summary, int? ticketId)
        {
            // Awaited rather than blocked on, so the caller's thread is free while the request is
            // in flight; the failure and return handling below match the blocking form step for
            // step.
            var result = await SendPostRequestAsync<EmailActionApprovalRequestResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RequestEmailActionApproval"),
                new
                {
                    itemId = itemId,
                    action = action,
                    target = target,
                    summary = summary,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking lookup of one approval, scoped by both the item and the approval number. Both
        /// are plain ints, so there is no way to omit either; a caller with no item still has to
        /// send a number such as 0.
        /// </summary>
        public EmailActionApprovalInfo GetEmailActionApprovalStatus(int itemId, int approvalId)
        {
            // The body carries exactly two fields, itemId and approvalId, in the same shape the
            // async twin uses.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalInfo, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApprovalStatus"),
                    new
                    {
                        itemId = itemId,
                        approvalId = approvalId
                    },
                    true));

            // Any failure, including one the endpoint reports for an unknown approvalId, surfaces
            // here as a thrown exception rather than a null result.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetEmailActionApprovalStatus with the same two-field body.
        /// </summary>
        public async Task<EmailActionApprovalInfo> GetEmailActionApprovalStatusAsync(int itemId, int approvalId)
        {
            var result = await SendPostRequestAsync<EmailActionApprovalInfo, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApprovalStatus"),
                new
                {
                    itemId = itemId,
                    approvalId = approvalId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }


        /// <summary>
        /// Blocking list of approvals. itemId is nullable here, unlike most members, so null is a
        /// legal filter value that is passed through as null; for example (null, false) sends
        /// itemId null and includeDecided false.
        /// </summary>
        public EmailActionApprovalInfo[] GetEmailActionApprovals(int? itemId, bool includeDecided)
        {
            // The array type is the generic argument, so the payload is deserialized directly as
            // EmailActionApprovalInfo[]; no wrapping list type is involved.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalInfo[], object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApprovals"),
                    new { itemId = itemId, includeDecided = includeDecided },
                    true));

            // An empty list is not a failure: only IsSuccess decides whether this throws, so a
            // successful reply with no rows comes back as whatever array Data holds.
            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetEmailActionApprovals; the nullable itemId and the includeDecided flag
        /// are passed through the same way.
        /// </summary>
        public async Task<EmailActionApprovalInfo[]> GetEmailActionApprovalsAsync(int? itemId, bool includeDecided)
        {
            var result = await SendPostRequestAsync<EmailActionApprovalInfo[], object>(
                EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApprovals"),
                new { itemId = itemId, includeDecided = includeDecided },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }


        /// <summary>
        /// Blocking fetch of one approval by number alone, with no item scope, unlike
        /// GetEmailActionApprovalStatus which also sends itemId.
        /// </summary>
        public EmailActionApprovalInfo GetEmailActionApproval(int approvalId)
        {
            // The body here is the bare approvalId value, not an object with a named field, so the
            // endpoint receives a single number; wrapping it in an anonymous object would change
            // the body's shape.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalInfo, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApproval"),
                    approvalId,
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetEmailActionApproval; it also sends the bare int as the body.
        /// </summary>
        public async Task<EmailActionApprovalInfo> GetEmailActionApprovalAsync(int approvalId)
        {
            var result = await SendPostRequestAsync<EmailActionApprovalInfo, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetEmailActionApproval"),
                approvalId,
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }


        /// <summary>
        /// Blocking approval of a pending request. The comment string goes out unchanged, so null
        /// or empty is sent as given and no length limit is applied here.
        /// </summary>
        public EmailActionApprovalInfo ApproveEmailActionRequest(int approvalId, string comment)
        {
            // Two fields, approvalId and comment; the reply is the approval record returned by the
            // endpoint, typed as EmailActionApprovalInfo.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalInfo, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ApproveEmailActionRequest"),
                    new { approvalId = approvalId, comment = comment },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of ApproveEmailActionRequest with the same two-field body.
        /// </summary>
        public async Task<EmailActionApprovalInfo> ApproveEmailActionRequestAsync(int approvalId, string comment)
        {
            var result = await SendPostRequestAsync<EmailActionApprovalInfo, object>(
                EnviromentHelper.GetUri("esEmailTriage/ApproveEmailActionRequest"),
                new { approvalId = approvalId, comment = comment },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }


        /// <summary>
        /// Blocking decline of a request. It has the same parameters and body shape as
        /// ApproveEmailActionRequest; only the route differs, so the route string is the one thing
        /// that tells the two apart.
        /// </summary>
        public EmailActionApprovalInfo DeclineEmailActionRequest(int approvalId, string comment)
        {
            // Sending this to the approve route by mistake would compile and run, because nothing
            // else in the body distinguishes a decline from an approval.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<EmailActionApprovalInfo, object>(
                    EnviromentHelper.GetUri("esEmailTriage/DeclineEmailActionRequest"),
                    new { approvalId = approvalId, comment = comment },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of DeclineEmailActionRequest, posting to the same decline route.
        /// </summary>
        public async Task<EmailActionApprovalInfo> DeclineEmailActionRequestAsync(int approvalId, string comment)
        {
            var result = await SendPostRequestAsync<EmailActionApprovalInfo, object>(
                EnviromentHelper.GetUri("esEmailTriage/DeclineEmailActionRequest"),
                new { approvalId = approvalId, comment = comment },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking save of an investigation text against an item and a ticket. It returns nothing,
        /// so the only feedback a caller gets is whether an exception is thrown.
        /// </summary>
        public void SaveSocIncidentInvestigation(int itemId, int ticketId, string investigation)
        {
            // Uses the non-generic SendPostRequestAsync, so no payload type is named and no Data
            // is read from the reply.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esEmailTriage/SaveSocIncidentInvestigation"),
                    new
                    {
                        itemId = itemId,
                        ticketId = ticketId,
                        investigation = investigation
                    },
                    true));

            // Without this check a failed save would pass silently, since the method has no return
            // value through which to report it.
            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Async twin of SaveSocIncidentInvestigation; ticketId is a plain int in both, so a ticket
        /// number is required here, unlike the nullable ticketId on most actions.
        /// </summary>
        public async Task SaveSocIncidentInvestigationAsync(int itemId, int ticketId, string investigation)
        {
            var result = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esEmailTriage/SaveSocIncidentInvestigation"),
                new
                {
                    itemId = itemId,
                    ticketId = ticketId,
                    investigation = investigation
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();
        }

        /// <summary>
        /// Blocking list of action requests for one item and ticket; both keys are required ints
        /// and are sent as itemId and ticketId.
        /// </summary>
        public SocIncidentActionRequests ListSocIncidentActionRequests(int itemId, int ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SocIncidentActionRequests, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ListSocIncidentActionRequests"),
                    new { itemId = itemId, ticketId = ticketId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of ListSocIncidentActionRequests with the same two-field body.
        /// </summary>
        public async Task<SocIncidentActionRequests> ListSocIncidentActionRequestsAsync(int itemId, int ticketId)
        {
            var result = await SendPostRequestAsync<SocIncidentActionRequests, object>(
                EnviromentHelper.GetUri("esEmailTriage/ListSocIncidentActionRequests"),
                new { itemId = itemId, ticketId = ticketId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking request to disable an account. approvalId is a required int, so the caller
        /// cannot leave it out, while ticketId may be null. The outcome comes back as a
        /// GuardedActionResult.
        /// </summary>
        public GuardedActionResult DisableCompromisedUserAccount(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            // The four fields go out as given; no trimming or format check is applied to
            // userPrincipalName in this client.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/DisableCompromisedUserAccount"),
                    new
                    {
                        itemId = itemId,
                        userPrincipalName = userPrincipalName,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of DisableCompromisedUserAccount with the same four-field body.
        /// </summary>
        public async Task<GuardedActionResult> DisableCompromisedUserAccountAsync(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/DisableCompromisedUserAccount"),
                new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking request to revoke sessions. Its parameters and body are the same shape as
        /// DisableCompromisedUserAccount; only the route differs.
        /// </summary>
        public GuardedActionResult RevokeCompromisedUserSessions(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RevokeCompromisedUserSessions"),
                    new
                    {
                        itemId = itemId,
                        userPrincipalName = userPrincipalName,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of RevokeCompromisedUserSessions.
        /// </summary>
        public async Task<GuardedActionResult> RevokeCompromisedUserSessionsAsync(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RevokeCompromisedUserSessions"),
                new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking request to reset a password, with the same four-field body and required
        /// approvalId as the disable and revoke members.
        /// </summary>
        public GuardedActionResult ResetCompromisedUserPassword(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ResetCompromisedUserPassword"),
                    new
                    {
                        itemId = itemId,
                        userPrincipalName = userPrincipalName,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of ResetCompromisedUserPassword.
        /// </summary>
        public async Task<GuardedActionResult> ResetCompromisedUserPasswordAsync(
            int itemId, string userPrincipalName, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/ResetCompromisedUserPassword"),
                new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking message trace query. Every filter is passed through: null strings stay null,
        /// and the nullable start and end times are sent as null when absent rather than defaulted.
        /// </summary>
        public Base.EmailTriage.MessageTraceResult GetMessageTrace(
            int itemId, string sender, string recipient, string messageId,
            string messageTraceId, DateTime? startUtc, DateTime? endUtc, int maxMessages)
        {
            // The DateTime values are not converted here; a time whose Kind is Local goes out as
            // given despite the Utc in the field name. maxMessages gets no range check, so 0 or a
            // negative value is sent as is.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.MessageTraceResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetMessageTrace"),
                    new
                    {
                        itemId = itemId,
                        sender = sender,
                        recipient = recipient,
                        messageId = messageId,
                        messageTraceId = messageTraceId,
                        startUtc = startUtc,
                        endUtc = endUtc,
                        maxMessages = maxMessages
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetMessageTrace, sending the same eight fields.
        /// </summary>
        public async Task<Base.EmailTriage.MessageTraceResult> GetMessageTraceAsync(
            int itemId, string sender, string recipient, string messageId,
            string messageTraceId, DateTime? startUtc, DateTime? endUtc, int maxMessages)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.MessageTraceResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetMessageTrace"),
                new
                {
                    itemId = itemId,
                    sender = sender,
                    recipient = recipient,
                    messageId = messageId,
                    messageTraceId = messageTraceId,
                    startUtc = startUtc,
                    endUtc = endUtc,
                    maxMessages = maxMessages
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking lookup of threat context for one message, keyed by item and network message id.
        /// </summary>
        public Base.EmailTriage.EmailThreatContextResult GetEmailThreatContext(int itemId, string networkMessageId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.EmailThreatContextResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetEmailThreatContext"),
                    new { itemId = itemId, networkMessageId = networkMessageId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetEmailThreatContext.
        /// </summary>
        public async Task<Base.EmailTriage.EmailThreatContextResult> GetEmailThreatContextAsync(int itemId, string networkMessageId)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.EmailThreatContextResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetEmailThreatContext"),
                new { itemId = itemId, networkMessageId = networkMessageId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking quarantine search. All filters are optional in the sense that null is passed
        /// through, including sinceUtc and quarantineType; this client does not require any one of
        /// them to be set.
        /// </summary>
        public Base.EmailTriage.QuarantineSearchResult SearchQuarantineMessages(
            int itemId, string recipient, string sender, string messageId,
            DateTime? sinceUtc, string quarantineType)
        {
            // Six fields go into the body; quarantineType is a free string, so its allowed values
            // are not checked on this side.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.QuarantineSearchResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/SearchQuarantineMessages"),
                    new
                    {
                        itemId = itemId,
                        recipient = recipient,
                        sender = sender,
                        messageId = messageId,
                        sinceUtc = sinceUtc,
                        quarantineType = quarantineType
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of SearchQuarantineMessages with the same six-field body.
        /// </summary>
        public async Task<Base.EmailTriage.QuarantineSearchResult> SearchQuarantineMessagesAsync(
            int itemId, string recipient, string sender, string messageId,
            DateTime? sinceUtc, string quarantineType)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.QuarantineSearchResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/SearchQuarantineMessages"),
                new
                {
                    itemId = itemId,
                    recipient = recipient,
                    sender = sender,
                    messageId = messageId,
                    sinceUtc = sinceUtc,
                    quarantineType = quarantineType
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking fetch of a quarantined message's header, addressed by identity and recipient.
        /// </summary>
        public Base.EmailTriage.QuarantineHeaderResult GetQuarantineMessageHeader(
            int itemId, string identity, string recipient)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.QuarantineHeaderResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetQuarantineMessageHeader"),
                    new
                    {
                        itemId = itemId,
                        identity = identity,
                        recipient = recipient
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetQuarantineMessageHeader.
        /// </summary>
        public async Task<Base.EmailTriage.QuarantineHeaderResult> GetQuarantineMessageHeaderAsync(
            int itemId, string identity, string recipient)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.QuarantineHeaderResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetQuarantineMessageHeader"),
                new
                {
                    itemId = itemId,
                    identity = identity,
                    recipient = recipient
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking fetch of a quarantined message preview; same body as
        /// GetQuarantineMessageHeader, differing only in route and result type.
        /// </summary>
        public Base.EmailTriage.QuarantinePreviewResult GetQuarantineMessagePreview(
            int itemId, string identity, string recipient)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.QuarantinePreviewResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetQuarantineMessagePreview"),
                    new
                    {
                        itemId = itemId,
                        identity = identity,
                        recipient = recipient
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetQuarantineMessagePreview.
        /// </summary>
        public async Task<Base.EmailTriage.QuarantinePreviewResult> GetQuarantineMessagePreviewAsync(
            int itemId, string identity, string recipient)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.QuarantinePreviewResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetQuarantineMessagePreview"),
                new
                {
                    itemId = itemId,
                    identity = identity,
                    recipient = recipient
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking fetch of anti-spam policies for one item.
        /// </summary>
        public Base.EmailTriage.AntiSpamPoliciesResult GetAntiSpamPolicies(int itemId)
        {
            // Like GetEmailActionApproval, the body is the bare itemId number rather than an
            // object with an itemId field.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.AntiSpamPoliciesResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetAntiSpamPolicies"),
                    itemId,
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetAntiSpamPolicies, also posting the bare int.
        /// </summary>
        public async Task<Base.EmailTriage.AntiSpamPoliciesResult> GetAntiSpamPoliciesAsync(int itemId)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.AntiSpamPoliciesResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetAntiSpamPolicies"),
                itemId,
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking audit-log search. It sends both a daysBack count and optional fromUtc and toUtc
        /// bounds; this client does not reconcile them, so a call such as daysBack 7 with both
        /// times set sends all three.
        /// </summary>
        public Base.EmailTriage.MailAuditSearchResult SearchMailOperationsAuditLog(
            int itemId, string mailbox, string[] operations, int daysBack,
            string queryId, DateTime? fromUtc, DateTime? toUtc)
        {
            // operations is an array sent as given; null and empty arrays are passed through
            // unchanged, and duplicates are not removed.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.MailAuditSearchResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/SearchMailOperationsAuditLog"),
                    new
                    {
                        itemId = itemId,
                        mailbox = mailbox,
                        operations = operations,
                        daysBack = daysBack,
                        queryId = queryId,
                        fromUtc = fromUtc,
                        toUtc = toUtc
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of SearchMailOperationsAuditLog with the same seven fields.
        /// </summary>
        public async Task<Base.EmailTriage.MailAuditSearchResult> SearchMailOperationsAuditLogAsync(
            int itemId, string mailbox, string[] operations, int daysBack,
            string queryId, DateTime? fromUtc, DateTime? toUtc)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.MailAuditSearchResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/SearchMailOperationsAuditLog"),
                new
                {
                    itemId = itemId,
                    mailbox = mailbox,
                    operations = operations,
                    daysBack = daysBack,
                    queryId = queryId,
                    fromUtc = fromUtc,
                    toUtc = toUtc
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking release of a quarantined message. It needs an approvalId, and
        /// reportFalsePositive is a plain bool that is always sent, false when not asked for.
        /// </summary>
        public GuardedActionResult ReleaseQuarantineMessage(
            int itemId, string identity, int approvalId,
            bool reportFalsePositive, int? ticketId)
        {
            // Five fields; ticketId alone is nullable and goes out as null when absent.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ReleaseQuarantineMessage"),
                    new
                    {
                        itemId = itemId,
                        identity = identity,
                        approvalId = approvalId,
                        reportFalsePositive = reportFalsePositive,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of ReleaseQuarantineMessage.
        /// </summary>
        public async Task<GuardedActionResult> ReleaseQuarantineMessageAsync(
            int itemId, string identity, int approvalId,
            bool reportFalsePositive, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/ReleaseQuarantineMessage"),
                new
                {
                    itemId = itemId,
                    identity = identity,
                    approvalId = approvalId,
                    reportFalsePositive = reportFalsePositive,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking release combined with allowing the sender. Unlike ReleaseQuarantineMessage it
        /// has no reportFalsePositive field.
        /// </summary>
        public GuardedActionResult ReleaseQuarantineMessageAndAllowSender(
            int itemId, string identity, int approvalId, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ReleaseQuarantineMessageAndAllowSender"),
                    new
                    {
                        itemId = itemId,
                        identity = identity,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of ReleaseQuarantineMessageAndAllowSender.
        /// </summary>
        public async Task<GuardedActionResult> ReleaseQuarantineMessageAndAllowSenderAsync(
            int itemId, string identity, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/ReleaseQuarantineMessageAndAllowSender"),
                new
                {
                    itemId = itemId,
                    identity = identity,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking delete of a quarantined message. It takes no approvalId, so the body carries
        /// only item, identity and ticket.
        /// </summary>
        public GuardedActionResult DeleteQuarantineMessage(
            int itemId, string identity, int? ticketId)
        {
            // Three fields; leaving out approvalId here is what separates this request's shape
            // from the release members.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/DeleteQuarantineMessage"),
                    new
                    {
                        itemId = itemId,
                        identity = identity,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of DeleteQuarantineMessage.
        /// </summary>
        public async Task<GuardedActionResult> DeleteQuarantineMessageAsync(
            int itemId, string identity, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/DeleteQuarantineMessage"),
                new
                {
                    itemId = itemId,
                    identity = identity,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking fetch of the analysis for one message, keyed like GetEmailThreatContext but
        /// returning an AnalyzedEmailResult.
        /// </summary>
        public Base.EmailTriage.AnalyzedEmailResult GetAnalyzedEmail(int itemId, string networkMessageId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.AnalyzedEmailResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetAnalyzedEmail"),
                    new { itemId = itemId, networkMessageId = networkMessageId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<Base.EmailTriage.AnalyzedEmailResult> GetAnalyzedEmailAsync(int itemId, string networkMessageId)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.AnalyzedEmailResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetAnalyzedEmail"),
                new { itemId = itemId, networkMessageId = networkMessageId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking remediation of one or more messages in a single call; the ids travel as one
        /// array together with a required approvalId.
        /// </summary>
        public GuardedActionResult RemediateEmail(
            int itemId, string[] networkMessageIds, int approvalId, int? ticketId)
        {
            // networkMessageIds is sent as given, so an empty array yields a request with no ids
            // rather than an error raised here.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RemediateEmail"),
                    new
                    {
                        itemId = itemId,
                        networkMessageIds = networkMessageIds,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of RemediateEmail.
        /// </summary>
        public async Task<GuardedActionResult> RemediateEmailAsync(
            int itemId, string[] networkMessageIds, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RemediateEmail"),
                new
                {
                    itemId = itemId,
                    networkMessageIds = networkMessageIds,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking restore of remediated messages. It takes the same id array as RemediateEmail
        /// but no approvalId.
        /// </summary>
        public GuardedActionResult RestoreRemediatedEmail(
            int itemId, string[] networkMessageIds, int? ticketId)
        {
            // Three fields, with networkMessageIds passed through unchanged.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RestoreRemediatedEmail"),
                    new
                    {
                        itemId = itemId,
                        networkMessageIds = networkMessageIds,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of RestoreRemediatedEmail.
        /// </summary>
        public async Task<GuardedActionResult> RestoreRemediatedEmailAsync(
            int itemId, string[] networkMessageIds, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RestoreRemediatedEmail"),
                new
                {
                    itemId = itemId,
                    networkMessageIds = networkMessageIds,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking fetch of the allow and block lists for one domain under an item.
        /// </summary>
        public Base.EmailTriage.SpamExpertsListsResult GetSpamExpertsLists(int itemId, string domain)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.SpamExpertsListsResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetSpamExpertsLists"),
                    new { itemId = itemId, domain = domain },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<Base.EmailTriage.SpamExpertsListsResult> GetSpamExpertsListsAsync(int itemId, string domain)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.SpamExpertsListsResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetSpamExpertsLists"),
                new { itemId = itemId, domain = domain },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking mail-log query for the domain filter. onlyHeld is a plain bool that is always
        /// sent, and maxMessages gets no range check here.
        /// </summary>
        public Base.EmailTriage.SpamExpertsMailLogResult GetSpamExpertsMailLog(
            int itemId, string sender, string recipient, string messageId,
            string subjectContains, DateTime? startUtc, DateTime? endUtc,
            bool onlyHeld, int maxMessages)
        {
            // Nine fields in all; the optional strings and times are sent as null when absent, and
            // subjectContains is passed through without trimming.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.SpamExpertsMailLogResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/GetSpamExpertsMailLog"),
                    new
                    {
                        itemId = itemId,
                        sender = sender,
                        recipient = recipient,
                        messageId = messageId,
                        subjectContains = subjectContains,
                        startUtc = startUtc,
                        endUtc = endUtc,
                        onlyHeld = onlyHeld,
                        maxMessages = maxMessages
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of GetSpamExpertsMailLog with the same nine fields.
        /// </summary>
        public async Task<Base.EmailTriage.SpamExpertsMailLogResult> GetSpamExpertsMailLogAsync(
            int itemId, string sender, string recipient, string messageId,
            string subjectContains, DateTime? startUtc, DateTime? endUtc,
            bool onlyHeld, int maxMessages)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.SpamExpertsMailLogResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/GetSpamExpertsMailLog"),
                new
                {
                    itemId = itemId,
                    sender = sender,
                    recipient = recipient,
                    messageId = messageId,
                    subjectContains = subjectContains,
                    startUtc = startUtc,
                    endUtc = endUtc,
                    onlyHeld = onlyHeld,
                    maxMessages = maxMessages
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking block-list addition. kind and address are free strings, and no approvalId is
        /// sent, unlike the matching allow member.
        /// </summary>
        public GuardedActionResult BlockSpamExpertsAddress(
            int itemId, string domain, string kind, string address, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/BlockSpamExpertsAddress"),
                    new
                    {
                        itemId = itemId,
                        domain = domain,
                        kind = kind,
                        address = address,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of BlockSpamExpertsAddress.
        /// </summary>
        public async Task<GuardedActionResult> BlockSpamExpertsAddressAsync(
            int itemId, string domain, string kind, string address, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/BlockSpamExpertsAddress"),
                new
                {
                    itemId = itemId,
                    domain = domain,
                    kind = kind,
                    address = address,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking allow-list addition; same fields as the block member plus a required
        /// approvalId.
        /// </summary>
        public GuardedActionResult AllowSpamExpertsAddress(
            int itemId, string domain, string kind, string address,
            int approvalId, int? ticketId)
        {
            // Six fields; the extra approvalId is the only difference in body shape from
            // BlockSpamExpertsAddress.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/AllowSpamExpertsAddress"),
                    new
                    {
                        itemId = itemId,
                        domain = domain,
                        kind = kind,
                        address = address,
                        approvalId = approvalId,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of AllowSpamExpertsAddress.
        /// </summary>
        public async Task<GuardedActionResult> AllowSpamExpertsAddressAsync(
            int itemId, string domain, string kind, string address,
            int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/AllowSpamExpertsAddress"),
                new
                {
                    itemId = itemId,
                    domain = domain,
                    kind = kind,
                    address = address,
                    approvalId = approvalId,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking removal of a list entry. The list name is a string chosen by the caller, so
        /// which list is affected depends entirely on that value.
        /// </summary>
        public GuardedActionResult RemoveSpamExpertsListEntry(
            int itemId, string domain, string list, string address, int? ticketId)
        {
            // Five fields, including list; there is no approvalId.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RemoveSpamExpertsListEntry"),
                    new
                    {
                        itemId = itemId,
                        domain = domain,
                        list = list,
                        address = address,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of RemoveSpamExpertsListEntry.
        /// </summary>
        public async Task<GuardedActionResult> RemoveSpamExpertsListEntryAsync(
            int itemId, string domain, string list, string address, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RemoveSpamExpertsListEntry"),
                new
                {
                    itemId = itemId,
                    domain = domain,
                    list = list,
                    address = address,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking submission of a message with a verdict. verdict is a free string, sent without
        /// checking its value on this side.
        /// </summary>
        public GuardedActionResult SubmitEmailToMicrosoft(
            int itemId, string mailbox, string internetMessageId,
            string verdict, int? ticketId)
        {
            // Five fields; the message is identified by mailbox plus internetMessageId, not by a
            // network message id as in the analysis members.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/SubmitEmailToMicrosoft"),
                    new
                    {
                        itemId = itemId,
                        mailbox = mailbox,
                        internetMessageId = internetMessageId,
                        verdict = verdict,
                        ticketId = ticketId
                    },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of SubmitEmailToMicrosoft.
        /// </summary>
        public async Task<GuardedActionResult> SubmitEmailToMicrosoftAsync(
            int itemId, string mailbox, string internetMessageId,
            string verdict, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/SubmitEmailToMicrosoft"),
                new
                {
                    itemId = itemId,
                    mailbox = mailbox,
                    internetMessageId = internetMessageId,
                    verdict = verdict,
                    ticketId = ticketId
                },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking list of tenant allow and block entries, filtered by a listType string that is
        /// passed through as given.
        /// </summary>
        public Base.EmailTriage.TenantAllowBlockListResult ListTenantAllowBlockListItems(int itemId, string listType)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Base.EmailTriage.TenantAllowBlockListResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/ListTenantAllowBlockListItems"),
                    new { itemId = itemId, listType = listType },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        public async Task<Base.EmailTriage.TenantAllowBlockListResult> ListTenantAllowBlockListItemsAsync(int itemId, string listType)
        {
            var result = await SendPostRequestAsync<Base.EmailTriage.TenantAllowBlockListResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/ListTenantAllowBlockListItems"),
                new { itemId = itemId, listType = listType },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking block of one sender address. expiresInDays is a plain int with no range check,
        /// so 0 or a negative value goes out unchanged; no approvalId is sent.
        /// </summary>
        public GuardedActionResult BlockTenantSenderAddress(int itemId, string address, int expiresInDays, int? ticketId)
        {
            // The body is written on one line but follows the same rule as the others: its member
            // names are the field names sent.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/BlockTenantSenderAddress"),
                    new { itemId = itemId, address = address, expiresInDays = expiresInDays, ticketId = ticketId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of BlockTenantSenderAddress.
        /// </summary>
        public async Task<GuardedActionResult> BlockTenantSenderAddressAsync(int itemId, string address, int expiresInDays, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/BlockTenantSenderAddress"),
                new { itemId = itemId, address = address, expiresInDays = expiresInDays, ticketId = ticketId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking block of a whole sender domain. Unlike the single-address block it needs an
        /// approvalId.
        /// </summary>
        public GuardedActionResult BlockTenantSenderDomain(int itemId, string domain, int expiresInDays, int approvalId, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/BlockTenantSenderDomain"),
                    new { itemId = itemId, domain = domain, expiresInDays = expiresInDays, approvalId = approvalId, ticketId = ticketId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of BlockTenantSenderDomain with the same five fields.
        /// </summary>
        public async Task<GuardedActionResult> BlockTenantSenderDomainAsync(int itemId, string domain, int expiresInDays, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/BlockTenantSenderDomain"),
                new { itemId = itemId, domain = domain, expiresInDays = expiresInDays, approvalId = approvalId, ticketId = ticketId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking allow entry for a sender, which also carries a quarantineIdentity string and a
        /// required approvalId; that identity is sent as null when the caller has none.
        /// </summary>
        public GuardedActionResult AllowTenantSender(int itemId, string entry, int expiresInDays, string quarantineIdentity, int approvalId, int? ticketId)
        {
            // Six fields go into the body, the most of any tenant-list member.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/AllowTenantSender"),
                    new { itemId = itemId, entry = entry, expiresInDays = expiresInDays, quarantineIdentity = quarantineIdentity, approvalId = approvalId, ticketId = ticketId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of AllowTenantSender.
        /// </summary>
        public async Task<GuardedActionResult> AllowTenantSenderAsync(int itemId, string entry, int expiresInDays, string quarantineIdentity, int approvalId, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/AllowTenantSender"),
                new { itemId = itemId, entry = entry, expiresInDays = expiresInDays, quarantineIdentity = quarantineIdentity, approvalId = approvalId, ticketId = ticketId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Blocking removal of a tenant list entry by its entry string; no approvalId is sent.
        /// </summary>
        public GuardedActionResult RemoveTenantSenderEntry(int itemId, string entry, int? ticketId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuardedActionResult, object>(
                    EnviromentHelper.GetUri("esEmailTriage/RemoveTenantSenderEntry"),
                    new { itemId = itemId, entry = entry, ticketId = ticketId },
                    true));

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }

        /// <summary>
        /// Async twin of RemoveTenantSenderEntry, posting the same three fields to the same route.
        /// </summary>
        public async Task<GuardedActionResult> RemoveTenantSenderEntryAsync(int itemId, string entry, int? ticketId)
        {
            var result = await SendPostRequestAsync<GuardedActionResult, object>(
                EnviromentHelper.GetUri("esEmailTriage/RemoveTenantSenderEntry"),
                new { itemId = itemId, entry = entry, ticketId = ticketId },
                true);

            if (!result.IsSuccess)
                throw result.GetException();

            return result.Data;
        }
    }
}
