using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    /// <summary>
    /// Collects diagnostics from the device a ticket is about, and writes the diagnosis back onto the ticket.
    ///
    /// The device is never picked blindly: the ticket's contact has to be a user of the customer's organization, and
    /// only that user's devices in the organization are considered. Of those, the one the ticket names is preferred,
    /// then the one the user last used.
    ///
    /// This never collects from a device that has a bundle already in flight.
    /// </summary>
    public class TicketDeviceDiagnosticsService : ITicketDeviceDiagnosticsService
    {
        /// <summary>
        /// What an automatically queued device diagnostics bundle carries at the start of its TriggerReason, and what
        /// keeps the service from asking for the logs of the same ticket twice.
        /// </summary>
        public const string TriggerReasonPrefix = "Ticket diagnostics";

        private readonly IAzureIndexConnector _ticketIndex;

        private readonly ISocEmailTicketIntakeLookups _organizations;

        private readonly IOrganizationController _organizationController;

        private readonly IDbContextFactory _dbContextFactory;

        private readonly Defer<IWindowsAgentController> _windowsAgent;

        private readonly Defer<IDeviceDiagnosticBundleService> _bundles;

        private readonly SecurityContext _securityContext;

        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Ordinal and case-sensitive, the same prefix test the database query applies to
        /// TriggerReason; null is never a ticket request.
        /// </summary>
        public static bool IsTicketRequested(string triggerReason)
            => triggerReason != null && triggerReason.StartsWith(TriggerReasonPrefix, StringComparison.Ordinal);

        public TicketDeviceDiagnosticsService(
            IAzureIndexConnector ticketIndex,
            ISocEmailTicketIntakeLookups organizations,
            IOrganizationController organizationController,
            IDbContextFactory dbContextFactory,
            Defer<IWindowsAgentController> windowsAgent,
            Defer<IDeviceDiagnosticBundleService> bundles,
            SecurityContext securityContext,
            ITaskManager taskManager)
        {
            _ticketIndex = ticketIndex;
            _organizations = organizations;
            _organizationController = organizationController;
            _dbContextFactory = dbContextFactory;
            _windowsAgent = windowsAgent;
            _bundles = bundles;
            _securityContext = securityContext;
            _taskManager = taskManager;
        }

        public async Task<TicketDeviceDiagnosticsResult> RequestAsync(int ticketId, TicketDiagnosticsLevel level, string requestedBy)
        {
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "TICKET_DEVICE_DIAGNOSTICS", ticketId);

            // A blank or missing requester is recorded as Telrivan, and this value appears in
            // every message and in the trigger reason.
            requestedBy = string.IsNullOrWhiteSpace(requestedBy) ? "Telrivan" : requestedBy.Trim();

            _taskManager.WriteParameter("RequestedBy", requestedBy);
            _taskManager.WriteParameter("Level", level);

            // Every failure is caught and reported as QueueingFailed, so callers always get a
            // result and never an exception.
            try
            {
                var result = await DecideAndRequestAsync(ticketId, level, requestedBy);

                _taskManager.Write($"Ticket {ticketId}: {result.Outcome}. {result.Message}");

                return result;
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Device diagnostics for ticket {ticketId} could not be requested.");

                return Result(
                    TicketDeviceDiagnosticsOutcome.Failed,
                    $"Device diagnostics ({requestedBy}) could not be requested: {e.Message}");
            }
        }

        private async Task<TicketDeviceDiagnosticsResult> DecideAndRequestAsync(int ticketId, TicketDiagnosticsLevel level, string requestedBy)
        {
            // Found through the Azure ticket index, not the ConnectWise database.
            var ticket = await _ticketIndex.GetTicket<TicketIndex>(ticketId.ToString(), CancellationToken.None);

            if (ticket == null)
                return Result(TicketDeviceDiagnosticsOutcome.TicketNotFound,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket is not in the ticket index yet.");

            // Only an explicit true counts as closed; a null flag lets the request go ahead.
            if (ticket.ClosedFlag == true)
                return Result(TicketDeviceDiagnosticsOutcome.TicketClosed,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket is closed.");

            await using (var db = _dbContextFactory.Create())
            {
                // A bundle from an earlier automatic request for this ticket, in any state, stops
                // a second one; only bundles whose TriggerReason starts with TriggerReasonPrefix
                // count, so bundles asked for by hand do not block this.
                if (await db.DeviceDiagnosticBundles.AnyAsync(b => b.TicketId == ticketId && b.TriggerReason != null && b.TriggerReason.StartsWith(TriggerReasonPrefix)))
                    return new TicketDeviceDiagnosticsResult { Outcome = TicketDeviceDiagnosticsOutcome.AlreadyRequested };
            }

            // Trimmed so a whitespace-only address counts as missing.
            var email = ticket.ContactEmailAddress?.Trim();

            // The email address is what ties the ticket to a person, so there is nothing to search for without it.
            if (string.IsNullOrEmpty(email))
                return Result(TicketDeviceDiagnosticsOutcome.NoContact,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket has no contact email address, so " +
                    "there is no user to find devices for.");

            var companyIdentifier = ticket.Company?.Identifier?.Trim();

            // A missing company identifier is treated as no organization, not as an ambiguous one.
            var resolution = string.IsNullOrEmpty(companyIdentifier)
                ? OrganizationResolution.None
                : CompanyOrganizationRule.Resolve(_organizations.GetOrganizationCandidates(companyIdentifier), email);

            // Ambiguous is checked before the general not-resolved case so the two get different
            // outcomes and messages.
            if (resolution.Status == OrganizationResolutionStatus.Ambiguous)
                return Result(TicketDeviceDiagnosticsOutcome.AmbiguousOrganization,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket's company has several TalleRex organizations and " +
                    "the contact's email domain does not identify one.");

            if (resolution.Status != OrganizationResolutionStatus.Resolved)
                return Result(TicketDeviceDiagnosticsOutcome.NoOrganization,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket's company has no TalleRex organization.");

            var talleRexOrgId = resolution.OrgItemId;

            // The contact has to be a user of that organization, found by user principal name or else by email address.
            var account = _organizationController.GetAccountByUserPrincipalName(email) ?? _organizationController.GetAccountByEmail(email);

            // An account found in a different organization is treated as not found, so devices are
            // never looked up outside the ticket company's organization.
            if (account == null || account.ItemId != talleRexOrgId)
                return Result(TicketDeviceDiagnosticsOutcome.ContactNotFound,
                    $"Device diagnostics ({requestedBy}) were not requested: the ticket contact {email} is not a user of the customer's organization in TalleRex, so their devices cannot be found.");

            var contactDevices = await ReadContactDevicesAsync(talleRexOrgId, account.AccountId, email);
            // Summary and description are joined on a newline so the decider can find a device
            // named in either.
            var subject = ticket.Summary + "\n" + ticket.InitialDescription;

            // The current time is passed in so the decider can weigh how recently each device was
            // seen.
            var decision = TicketDeviceDiagnosticsDecider.ChooseDevice(email, contactDevices, subject, DateTime.UtcNow);

            if (decision.Refusal != null)
                return Result(decision.Refusal.Value,
                    $"Device diagnostics ({requestedBy}) were not requested: {decision.Message}");

            var device = decision.Device;
            // The same complaint text is sent both for the automatic profile recommendation and
            // for the bundle to carry.
            var complaint = DiagnosisComplaint.Compose(null, ticketId, ticket.Summary, ticket.InitialDescription);
            var which = decision.NamedInTicket ? "named in the ticket" : "the contact's most recently used device";

            return await RequestCollectionAsync(ticketId, device, talleRexOrgId, level, requestedBy, complaint, which);
        }

        /// <summary>
        /// Asks one given device for its diagnostics, and records the request against the ticket.
        /// </summary>
        /// <param name="level">The diagnostics level asked for.</param>
        /// <param name="requestedBy">The user the request is recorded against.</param>
        /// <param name="orgItemId">The TalleRex organization the bundle is filed under.</param>
        /// <param name="deviceName">What the device is called in the messages.</param>
        /// <param name="complaint">What the customer reported, for the bundle to carry.</param>
        /// <returns>What happened: the collection is queued on the device, the device already has one in flight, and so on.</returns>
        public async Task<TicketDeviceDiagnosticsResult> RequestOnDeviceAsync(
            int ticketId,
            int deviceId,
            int orgItemId,
            string deviceName,
            TicketDiagnosticsLevel level,
            string requestedBy,
            string complaint)
        {
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "TICKET_DEVICE_DIAGNOSTICS", ticketId);

            _taskManager.WriteParameter("RequestedBy", requestedBy);

            try
            {
                // A device named directly by the caller skips the contact and organization checks;
                // it has no friendly name and is stamped as seen now.
                var device = new TicketDeviceDiagnosticsDecider.Candidate(deviceId, deviceName, null, DateTime.UtcNow, null);

                var result = await RequestCollectionAsync(ticketId, device, orgItemId, level, requestedBy, complaint, "the device it was reported from");

                _taskManager.Write($"Ticket {ticketId}: {result.Outcome}. {result.Message}");

                return result;
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Device diagnostics for ticket {ticketId} could not be requested.");

                return Result(
                    TicketDeviceDiagnosticsOutcome.Failed,
                    $"Device diagnostics ({requestedBy}) could not be requested: {e.Message}");
            }
        }

        /// <summary>
        /// The part of asking a device for diagnostics that both entry points need: choose the profile, do nothing
        /// when a capture is already in flight, record the request against the ticket, and dispatch the collection.
        /// </summary>
        /// <param name="orgItemId">The organization the bundle is kept against.</param>
        /// <param name="level">The diagnostics level the person asked for.</param>
        /// <param name="requestedBy">Who is recorded as asking.</param>
        /// <param name="complaint">What the customer reported, for the bundle to carry.</param>
        /// <param name="which">How the device was come to, for the response to the person who asked.</param>
        private async Task<TicketDeviceDiagnosticsResult> RequestCollectionAsync(
            int ticketId,
            TicketDeviceDiagnosticsDecider.Candidate device,
            int orgItemId,
            TicketDiagnosticsLevel level,
            string requestedBy,
            string complaint,
            string which)
        {
            var (profile, profileNote) = await ChooseProfileAsync(device.DeviceId, level, complaint);

            // Checked after the profile is chosen so that the DeviceBusy result can still report
            // the profile that would have been used.
            var inFlight = await _bundles.Value.FindInFlightAsync(device.DeviceId);

            if (inFlight != null)
                return Result(
                    TicketDeviceDiagnosticsOutcome.DeviceBusy,
                    $"Device diagnostics ({requestedBy}) were not requested: a {inFlight.Profile} collection is already running on {device.DisplayName} " +
                    $"(requested {inFlight.RequestedAtUtc:yyyy-MM-dd HH:mm} UTC). They are requested again the next time the ticket is processed.",
                    device,
                    profile);

            // Starts with TriggerReasonPrefix so that the AlreadyRequested check and
            // IsTicketRequested recognise the bundle later; changing the prefix or this format
            // lets the same ticket be asked for again. For ticket 512 asked for by Telrivan:
            // "Ticket diagnostics for ticket #512 (Telrivan)".
            var triggerReason = $"{TriggerReasonPrefix} for ticket #{ticketId} ({requestedBy})";

            // The bundle is tied to the ticket from the moment it is asked for.
            var bundleGuid = await _bundles.Value.CreateRequestedAsync(
                device.DeviceId,
                orgItemId,
                profile,
                null,
                DiagnosticBundleTriggerSource.Manual,
                triggerReason,
                ticketId: ticketId,
                complaint: complaint);

            // A null guid means no bundle was created for lack of diagnostics storage, so nothing
            // is dispatched and the device is never asked to upload.
            if (bundleGuid == null)
                return Result(
                    TicketDeviceDiagnosticsOutcome.NoDiagnosticsStorage,
                    $"Device diagnostics ({requestedBy}) were not requested: the customer's organization has no diagnostics storage configured, " +
                    $"so {device.DisplayName} has nowhere to upload them.",
                    device,
                    profile);

            // Dispatched only after the bundle row exists, so the device uploads against a bundle
            // already tied to the ticket.
            _windowsAgent.Value.DispatchDiagnosticCollection(device.DeviceId, new SendLogsCoommand
            {
                UserId = 0,
                Email = string.Empty,
                Profile = profile,
                BundleGuid = bundleGuid.Value
            });

            return Result(
                TicketDeviceDiagnosticsOutcome.Requested,
                $"Device diagnostics requested by {requestedBy} on {device.DisplayName} ({which}), {profile} collection{profileNote}. " +
                $"The diagnosis will be added to this ticket when the device has uploaded them.",
                device,
                profile);
        }

        /// <summary>
        /// The contact's devices in the organization, with when the agent and the user were each last seen on them.
        /// </summary>
        private async Task<IReadOnlyCollection<TicketDeviceDiagnosticsDecider.Candidate>> ReadContactDevicesAsync(
            int orgItemId, int accountId, string email)
        {
            await using var db = _dbContextFactory.Create();

            // Only for this organization: a contact's device from another of the provider's organizations is not theirs to find on this one.
            var openUserDevices = await db.DeviceUsers
                .AsNoTracking()
                .Where(du =>
                    du.AccountID == accountId &&
                    du.Device != null &&
                    !du.Device.Deleted &&
                    du.Device.ItemID == (int?)orgItemId)
                .Select(du => new
                {
                    du.Device.ID,
                    du.Device.Name,
                    du.Device.FriendlyName,
                    AgentSeen = du.Device.LastHeartbeat,
                    UserSeen = (DateTime?)du.LastHeartbeat
                })
                .ToListAsync();

            // Matched lower-cased on both sides so the comparison ignores case however the
            // database collates it.
            var lowered = email.ToLowerInvariant();

            // And the devices of the same organization whose primary user is the contact.
            var primaryUserDevices = await db.Device
                .AsNoTracking()
                .Where(d => !d.Deleted && d.ItemID == (int?)orgItemId && d.PrimaryUserPrincipalName != null && d.PrimaryUserPrincipalName.ToLower() == lowered)
                .Select(d => new
                {
                    d.ID,
                    d.Name,
                    d.FriendlyName,
                    AgentSeen = d.LastHeartbeat,
                    UserSeen = (DateTime?)null
                })
                .ToListAsync();

            // A device found by both queries appears once. Its agent time is the later of the two,
            // and its user time is the user heartbeat, since the primary-user rows carry null and
            // Max ignores nulls.
            var devices = openUserDevices.Concat(primaryUserDevices)
                .GroupBy(d => d.ID)
                .Select(g => new TicketDeviceDiagnosticsDecider.Candidate(
                    g.Key,
                    g.First().Name,
                    g.First().FriendlyName,
                    g.Max(x => x.AgentSeen),
                    g.Max(x => x.UserSeen)))
                .ToList();

            return devices;
        }

        /// <summary>
        /// The profile a collection is asked for with, given what the customer reported.  Normal and Verbose decide it
        /// themselves; Automatic asks the Windows agent controller for a recommendation for the device and the complaint.
        /// When no recommendation comes back, or the Full profile is not permitted, it falls back to Standard.
        /// </summary>
        private async Task<(DiagnosticCollectionProfile Profile, string Note)> ChooseProfileAsync(
            int deviceId, TicketDiagnosticsLevel level, string complaint)
        {
            // Asking for the Full profile needs the Send Logs (Full profile) permission: without it a request for one is
            // counted as Standard, with a note.
            var allowsFull = _securityContext.HasPeerPerm(PeerPerm.SEND_LOGS_FULL, RoleAccessType.Create);

            switch (level)
            {
                case TicketDiagnosticsLevel.Standard:
                    return (DiagnosticCollectionProfile.Standard, "");
                // Verbose is honoured only with the Full permission; otherwise the next case
                // downgrades it to Standard with a note.
                case TicketDiagnosticsLevel.Full when allowsFull:
                    return (DiagnosticCollectionProfile.Full, "");
                case TicketDiagnosticsLevel.Full:
                    return (DiagnosticCollectionProfile.Standard,
                        " (Full was set, but the Telrivan account lacks the \"Send Logs (Full profile)\" permission, so Standard was collected)");
                // Every level other than Normal and Verbose takes a recommendation.
                default:
                    var recommendation = await _windowsAgent.Value.GetRecommendedDiagnosticProfile(deviceId, complaint);

                    // A Full recommendation is still dropped to Standard without the permission,
                    // and a null recommendation also gives Standard.
                    var profile = recommendation?.Profile == DiagnosticCollectionProfile.Full && allowsFull
                        ? DiagnosticCollectionProfile.Full
                        : DiagnosticCollectionProfile.Standard;

                    // The note begins with a space because it is appended straight after the word
                    // "collection" in the success message.
                    return (profile, string.IsNullOrWhiteSpace(recommendation?.Reason) ? " (chosen automatically)" : $" (chosen automatically: {recommendation.Reason})");
            }
        }

        /// <summary>
        /// Device and profile are left null on refusals that happen before a device is chosen.
        /// </summary>
        private static TicketDeviceDiagnosticsResult Result(
            TicketDeviceDiagnosticsOutcome outcome,
            string message,
            TicketDeviceDiagnosticsDecider.Candidate device = null,
            DiagnosticCollectionProfile? profile = null)
        {
            return new TicketDeviceDiagnosticsResult
            {
                Outcome = outcome,
                Message = message,
                DeviceId = device?.DeviceId,
                DeviceName = device?.DisplayName,
                Profile = profile?.ToString()
            };
        }
    }
}
