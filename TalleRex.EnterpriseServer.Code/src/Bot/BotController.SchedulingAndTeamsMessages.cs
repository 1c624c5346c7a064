/*
 * Runs a reseller's bot features against an external bot API and answers whether the bot is
 * enabled for an Azure tenant. Each HTTP method reads the user's BOT_POLICY settings, requires an
 * API key and an endpoint there, builds a URL on that endpoint and posts it with an X-API-Key
 * header through a new HttpClient created for that call. Auto-scheduling first runs a
 * duplicate-booking guard, then turns the API's scheduling result into a SchedulingInvitation and
 * returns it to the caller. The two Teams senders report failure as false, while scheduling and
 * configuration refresh throw. The tenant check walks organization settings, then the
 * organization, its package and the bot policy.
 */
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Net.Http;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
using TalleRex.EnterpriseServer.Code.SchedulingInvitations;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.Bot;
public partial class BotController : IBotController
{
    // Trigger backend auto-scheduling through the TalleRex proxy, authenticated with the
    // X-API-Key header.
    public async Task<SchedulingInvitation> TriggerAutoSchedulingForTicket(int userId, int ticketId, bool useSkillsetOverride = false, bool scheduleExecute = true)
    {
        // The task scope is disposed when the method returns or throws, and it is labelled with
        // the ticket id.
        using var task = _taskManager.StartTask("BOT", "TriggerAutoSchedulingForTicket", ticketId.ToString());

        // Get Bot Policy Settings
        var botPolicySettings = _userController.GetUserSettings(userId, UserSettings.BOT_POLICY);
        // A null result means the user has no bot policy, so the run stops here with a message the
        // caller can show, before any ticket or HTTP work.
        if (botPolicySettings is null)
        {
            _taskManager.Write("Bot Policy Settings: Not Found.");
            throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
        }

        // Get API Key
        var apiKey = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
        // A blank or whitespace-only key counts as missing, just like an absent one.
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            _taskManager.Write("Refresh API Key: Not Found.");
            throw new InvalidOperationException("Please put Refresh API Key in Settings -> Policies -> Bot policy");
        }

        // The endpoint is used exactly as stored, as the base that the route and query string are
        // appended to.
        var apiEndpoint = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
        if (string.IsNullOrWhiteSpace(apiEndpoint))
        {
            _taskManager.Write("Refresh API Endpoint: Not Found.");
            throw new InvalidOperationException("Please put Refresh API Endpoint in Settings -> Policies -> Bot policy");
        }

        // API URL - TalleRex proxy route, authenticated with X-API-Key
        var url = $"{apiEndpoint}/api/schedulinggroup-test/process/{ticketId}?useSkillsetOverride={useSkillsetOverride}&scheduleExecute={scheduleExecute}";

        // The URL above puts the two flags into the query string through the default bool
        // formatting, so they appear as "True"/"False", unlike the lowercased flags in the Teams
        // methods.
        _taskManager.Write($"Triggering auto-scheduling for ticket - UseSkillsetOverride: {useSkillsetOverride}, ScheduleExecute: {scheduleExecute}");

        // Enforce the run guard before the external call. When a run would actually book, the
        // ticket must not already carry an invitation or an appointment; otherwise a retry would
        // book the same ticket twice.
        if (scheduleExecute)
        {
            // The guard runs only when scheduleExecute is true, so a run with scheduleExecute
            // false reaches the API even for a ticket that is already booked; a guard failure
            // throws before any HTTP request is made.
            await EnsureTicketNotAlreadyScheduled(userId, ticketId);
        }

        // The request is built outside the try block, so only failures from sending and reading
        // fall under the HttpRequestException handler below.
        var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
        httpRequest.Headers.Add("X-API-Key", apiKey);

        try
        {
            // The five-minute timeout raises a TaskCanceledException, which the handler below does
            // not catch, so a timeout propagates without being logged here.
            using var httpClient = new global::System.Net.Http.HttpClient { Timeout = TimeSpan.FromMinutes(5) };
            var response = await httpClient.SendAsync(httpRequest);
            // A non-2xx status throws HttpRequestException, which is logged and rethrown by the
            // handler at the end of the method.
            response.EnsureSuccessStatusCode();
            var responseContent = await response.Content.ReadAsStringAsync();

            // Parse the response
            SchedulingResultModel? schedulingResult;
            try
            {
                // Case-insensitive matching lets camelCase JSON property names bind to the model's
                // PascalCase properties.
                schedulingResult = global::System.Text.Json.JsonSerializer.Deserialize<SchedulingResultModel>(
                    responseContent,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (JsonException jsonEx)
            {
                // The full response body goes to the audit log, while the exception message
                // carries only the JSON path where parsing failed.
                _taskManager.WriteError(jsonEx, $"Scheduling API response could not be read: {responseContent}");
                throw new InvalidOperationException(
                    $"Scheduling API returned a response that could not be read ({jsonEx.Path}). See the audit log for the full response.");
            }

            // The parsed result is logged before the null check, so a null result is logged as the
            // text "null".
            _taskManager.Write("Scheduling Results : " + global::System.Text.Json.JsonSerializer.Serialize(schedulingResult));

            // Deserialize returns null when the body is the JSON literal null.
            if (schedulingResult is null)
            {
                _taskManager.WriteError("Scheduling API returned null response");
                throw new InvalidOperationException("Scheduling API returned an invalid response");
            }

            // The checks run in a fixed order (Success, SchedulingInfo, SchedulingDetails, then
            // both times), and each failure throws InvalidOperationException carrying the API's
            // message or a derived reason.
            if (!schedulingResult.Success)
            {
                _taskManager.WriteError("Scheduling failed: " + schedulingResult.Message);
                throw new InvalidOperationException($"Scheduling failed: {schedulingResult.Message}");
            }

            if (schedulingResult.SchedulingInfo is null)
            {
                _taskManager.WriteError("Scheduling API response missing SchedulingInfo: " + schedulingResult.Message);
                throw new InvalidOperationException($"Ticket was not scheduled: {schedulingResult.Message}");
            }

            if (schedulingResult.SchedulingDetails is null)
            {
                _taskManager.WriteError("Scheduling API response missing SchedulingDetails: " + schedulingResult.Message);
                throw new InvalidOperationException($"Ticket was not scheduled: {schedulingResult.Message}");
            }

            // Both times are needed, because the duration below subtracts StartTime from EndTime
            // and StartTime is the fallback for the scheduled time.
            if (!schedulingResult.SchedulingInfo.StartTime.HasValue || !schedulingResult.SchedulingInfo.EndTime.HasValue)
            {
                // The reason text is built from the whole result by
                // SchedulingRunGuard.FailureReason rather than taken from Message directly.
                var reason = SchedulingRunGuard.FailureReason(schedulingResult);
                _taskManager.WriteError("Scheduling API response missing StartTime or EndTime: " + reason);
                throw new InvalidOperationException($"No time slot was chosen: {reason}");
            }

            // The token comes from the invitations controller and is stored on the invitation
            // built below.
            var invitationToken = _schedulingInvitationsController.GenerateSecureInvitationToken();

            // The invitation is only built in memory and returned. ScheduledTime prefers
            // SchedulingDetails.ScheduledStartTime and falls back to SchedulingInfo.StartTime,
            // converted to a UTC DateTime. The duration casts total minutes to int and truncates,
            // so a start of 09:00 and an end of 10:30:30 give 90.5, stored as 90. ExpiredAt is
            // seven days after the current UTC time, and the candidate list serializes to "null"
            // when AdvancedSchedulingDetails is null.
            var invitation = new SchedulingInvitation
            {
                UserId = userId,
                TicketId = ticketId,
                AssignedTechnicianMemberId = schedulingResult.SchedulingInfo.UserIdentifier,
                ScheduledTime = (schedulingResult.SchedulingDetails.ScheduledStartTime ?? schedulingResult.SchedulingInfo.StartTime!.Value).UtcDateTime,
                Status = SchedulingInvitationStatus.Scheduled,
                InvitationToken = invitationToken,
                ExpiredAt = DateTime.UtcNow.AddDays(7),
                ScheduleDurationInMinutes = (int)(schedulingResult.SchedulingInfo.EndTime!.Value - schedulingResult.SchedulingInfo.StartTime!.Value).TotalMinutes,
                MembersAndScoresJson = global::System.Text.Json.JsonSerializer.Serialize(schedulingResult.SchedulingDetails.AdvancedSchedulingDetails?.AllCandidates)
            };

            // The invitation's status is Scheduled.
            return invitation;
        }
        catch (HttpRequestException ex)
        {
            // The error is logged, and the bare throw keeps the original stack trace.
            _taskManager.WriteError(ex);
            throw;
        }
    }

    /// <summary>
    /// Refuses a scheduling run that would book a ticket that already has an invitation or an
    /// appointment. A retried run would otherwise send a second invitation and book a second
    /// lane, which the customer sees as a duplicate appointment.
    /// </summary>
    /// <param name="userId">The TalleRex reseller that owns the ticket.</param>
    /// <param name="ticketId">The ConnectWise ticket id.</param>
    private async Task EnsureTicketNotAlreadyScheduled(int userId, int ticketId)
    {
        // Every invitation of the user is loaded, and the guard is left to pick out the ones for
        // this ticket.
        var invitations = _schedulingInvitationsController.GetSchedulingInvitations(userId);
        // The current UTC time is passed in so that the guard's decision can depend on the time
        // relative to each invitation.
        var existing = SchedulingRunGuard.FindBlockingInvitation(invitations, ticketId, DateTime.UtcNow);

        // The message names the blocking invitation's status, id, technician and time ("u"
        // universal sortable format), so the operator knows which one to cancel.
        if (existing is not null)
        {
            var message = $"Ticket {ticketId} already has a {existing.Status} scheduling invitation " +
                $"(#{existing.SchedulingInvitationId}) with {existing.AssignedTechnicianMemberId} at " +
                $"{existing.ScheduledTime:u}. Cancel it before scheduling the ticket again.";
            // The warning is logged before the throw, so the refusal shows in the task log even
            // when the caller swallows the exception.
            _taskManager.WriteWarning(message);
            throw new InvalidOperationException(message);
        }

        // The invitations table can be empty when bookings are made outside this run, so the
        // appointments on the ticket are consulted as well.
        var appointment = SchedulingRunGuard.FindBlockingAppointment(await _connectWiseController.GetTicketScheduleEntries(ticketId), DateTimeOffset.UtcNow);

        // The appointment check runs only when no invitation blocked, and it uses the ticket's
        // ConnectWise schedule entries with the current UTC DateTimeOffset.
        if (appointment is not null)
        {
            var message = $"Ticket {ticketId} already has an appointment with {appointment.MemberIdentifier} at " +
                $"{appointment.DateStart:u} (schedule entry {appointment.Id}). Remove it before scheduling the ticket again.";
            _taskManager.WriteWarning(message);
            throw new InvalidOperationException(message);
        }
    }
    
    /// <summary>
    /// Sends a Teams message through the API endpoint.
    /// </summary>
    /// <param name="userId">The user ID for authentication</param>
    /// <param name="tenantId">The Teams tenant ID</param>
    /// <param name="aadUserId">The Azure AD user ID</param>
    /// <param name="message">The message text to send</param>
    /// <param name="saveToHistory">Whether to save the message to history</param>
    /// <param name="allowEmojiReaction">Whether to allow emoji reaction as response</param>
    /// <param name="messageType">The type of Teams message</param>
    /// <returns>True if the message was sent successfully, otherwise false</returns>
    public async Task<bool> SendTeamsMessageAsync(int userId, string tenantId, string aadUserId, string message, bool saveToHistory = true, bool allowEmojiReaction = false, TelriVanMessageType messageType = TelriVanMessageType.DirectMessage, Dictionary<string, string>? metadata = null)
    {
        // Unlike the scheduling task, this task carries no item name, so log entries identify the
        // recipient only through the messages written below.
        using var task = _taskManager.StartTask("BOT", "SendTeamsMessage");

        // The whole body sits inside the try, so every failure (settings, URL building, network,
        // timeout) ends as false rather than an exception; callers must check the return value.
        try
        {
            // Get Bot Policy Settings
            var botPolicySettings = _userController.GetUserSettings(userId, UserSettings.BOT_POLICY);
            // Missing settings produce a warning and false here, whereas scheduling and
            // configuration refresh throw in the same case.
            if (botPolicySettings is null)
            {
                _taskManager.WriteWarning("Bot Policy Settings: Not Found. Cannot send Teams message.");
                return false;
            }

            // Get API Key
            var apiKey = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _taskManager.WriteWarning("API Key: Not Found in Bot Policy. Cannot send Teams message.");
                return false;
            }

            // Get API Endpoint
            var apiEndpoint = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
            if (string.IsNullOrWhiteSpace(apiEndpoint))
            {
                _taskManager.WriteWarning("API Endpoint: Not Found in Bot Policy. Cannot send Teams message.");
                return false;
            }

            // The log line records the recipient and options but not the message text.
            _taskManager.Write($"Sending Teams message to AAD User: {aadUserId}, Tenant: {tenantId}, MessageType: {messageType}, AllowEmojiReaction: {allowEmojiReaction}");

            // API URL
            var url = $"{apiEndpoint}/api/teams-message/send" +
                $"?tenantId={Uri.EscapeDataString(tenantId)}" +
                $"&aadUserId={Uri.EscapeDataString(aadUserId)}" +
                $"&saveToHistory={saveToHistory.ToString().ToLower()}" +
                $"&allowEmojiReactionAsResponse={allowEmojiReaction.ToString().ToLower()}" +
                $"&messageType={((int)messageType).ToString()}";

            // Add metadata to url
            if (metadata != null && metadata.Any())
            {
                // Each metadata pair becomes an extra escaped query parameter. A null key or value
                // makes Uri.EscapeDataString throw, and the general catch turns that into false.
                foreach (KeyValuePair<string, string> kvp in metadata)
                {
                    // For example, the pair ("source", "a b") appends "&source=a%20b".
                    url += $"&{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}";
                }
            }

            // Create HTTP request
            var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Headers.Add("X-API-Key", apiKey);
            // The body is the message serialized as a JSON string literal, so "hi" is sent as
            // "\"hi\"", and a null message is sent as an empty JSON string.
            httpRequest.Content = new StringContent(global::System.Text.Json.JsonSerializer.Serialize(message ?? string.Empty), Encoding.UTF8, "application/json");

            // Send request
            using var httpClient = new global::System.Net.Http.HttpClient { Timeout = TimeSpan.FromMinutes(2) };
            // The two-minute timeout surfaces as TaskCanceledException, which the general catch
            // below turns into false.
            var response = await httpClient.SendAsync(httpRequest);
            // Only the status code decides success, and the body of a successful response is not
            // read.
            if (response.IsSuccessStatusCode)
            {
                _taskManager.Write("Teams message sent successfully to " + aadUserId);
                return true;
            }
            else
            {
                // The error body is read only so that it can be logged with the status code.
                var errorContent = await response.Content.ReadAsStringAsync();
                _taskManager.WriteWarning($"Failed to send Teams message. Status: {response.StatusCode}, Error: {errorContent}");
                return false;
            }
        }
        catch (HttpRequestException ex)
        {
            // Network-level failures are logged as warnings, not errors, because this method
            // reports failure through its return value.
            _taskManager.WriteWarning("HTTP error sending Teams message: " + ex.Message);
            return false;
        }
        catch (Exception ex)
        {
            // A null tenantId or aadUserId fails in Uri.EscapeDataString and ends up here as
            // false.
            _taskManager.WriteWarning("Error sending Teams message: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Sends a Teams message to a batch of users through the API endpoint.
    /// </summary>
    /// <param name="userId">The user ID for authentication</param>
    /// <param name="tenantId">The Teams tenant ID</param>
    /// <param name="aadUserIds">List of Azure AD user IDs</param>
    /// <param name="message">The message text to send</param>
    /// <param name="saveToHistory">Whether to save the message to history</param>
    /// <param name="allowEmojiReaction">Whether to allow emoji reaction as response</param>
    /// <param name="messageType">The type of Teams message</param>
    /// <returns>True if all messages were sent successfully, otherwise false</returns>
    public async Task<bool> SendTeamsMessagesBatchAsync(int userId, string tenantId, List<string> aadUserIds, string message, bool saveToHistory = true, bool allowEmojiReaction = false, TelriVanMessageType messageType = TelriVanMessageType.DirectMessage, Dictionary<string, string>? metadata = null)
    {
        // The setup mirrors SendTeamsMessageAsync, but the route is the batch one and the query
        // also carries the caller's userId.
        using var task = _taskManager.StartTask("BOT", "SendTeamsMessagesBatch");

        // As in the single sender, every failure inside this block becomes false.
        try
        {
            // Get Bot Policy Settings
            var botPolicySettings = _userController.GetUserSettings(userId, UserSettings.BOT_POLICY);
            if (botPolicySettings is null)
            {
                _taskManager.WriteWarning("Bot Policy Settings: Not Found. Cannot send Teams message.");
                return false;
            }

            // Get API Key
            var apiKey = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _taskManager.WriteWarning("API Key: Not Found in Bot Policy. Cannot send Teams message.");
                return false;
            }

            // Get API Endpoint
            var apiEndpoint = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
            if (string.IsNullOrWhiteSpace(apiEndpoint))
            {
                _taskManager.WriteWarning("API Endpoint: Not Found in Bot Policy. Cannot send Teams message.");
                return false;
            }

            // The recipient list is joined null-safely for the log line only.
            _taskManager.Write($"Sending Teams message to AAD Users: {(aadUserIds is null ? string.Empty : string.Join(", ", aadUserIds))}, Tenant: {tenantId}, MessageType: {messageType}, AllowEmojiReaction: {allowEmojiReaction}");

            // API URL
            var url = $"{apiEndpoint}/api/teams-message/send/batch?userId={userId}" +
                $"&tenantId={Uri.EscapeDataString(tenantId)}" +
                $"&saveToHistory={saveToHistory.ToString().ToLower()}" +
                $"&allowEmojiReactionAsResponse={allowEmojiReaction.ToString().ToLower()}" +
                $"&messageType={((int)messageType).ToString()}";

            // Each id adds a repeated aadUserIds parameter, so ids "a" and "b" give
            // "&aadUserIds=a&aadUserIds=b". An empty list adds none, and a null list throws here,
            // which the general catch turns into false.
            foreach (var aadUserId in aadUserIds)
            {
                url += $"&aadUserIds={Uri.EscapeDataString(aadUserId)}";
            }

            // Add metadata to url
            if (metadata != null && metadata.Any())
            {
                foreach (KeyValuePair<string, string> kvp in metadata)
                {
                    url += $"&{Uri.EscapeDataString(kvp.Key)}={Uri.EscapeDataString(kvp.Value)}";
                }
            }

            // Create HTTP request
            var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Headers.Add("X-API-Key", apiKey);
            httpRequest.Content = new StringContent(global::System.Text.Json.JsonSerializer.Serialize(message ?? string.Empty), Encoding.UTF8, "application/json");

            // Send request
            using var httpClient = new global::System.Net.Http.HttpClient { Timeout = TimeSpan.FromMinutes(2) };
            // One request carries the whole batch, so recipients are not retried or reported one
            // by one here.
            var response = await httpClient.SendAsync(httpRequest);
            if (response.IsSuccessStatusCode)
            {
                // Success means the API accepted the request with a 2xx status; results for each
                // recipient are not inspected.
                _taskManager.Write("Teams message sent successfully to all users");
                return true;
            }
            else
            {
                var errorContent = await response.Content.ReadAsStringAsync();
                _taskManager.WriteWarning($"Failed to send Teams message. Status: {response.StatusCode}, Error: {errorContent}");
                return false;
            }
        }
        catch (HttpRequestException ex)
        {
            _taskManager.WriteWarning("HTTP error sending Teams message: " + ex.Message);
            return false;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning("Error sending Teams message: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Refresh Bot Configuration.
    /// </summary>
    /// <param name="userId">The user ID for authentication</param>
    /// <returns>The API response.</returns>
    public async Task<string> RefreshBotConfiguration(int userId)
    {
        // The task is labelled with the user id whose bot policy supplies the key and endpoint.
        using var task = _taskManager.StartTask("BOT", "RefreshBotConfiguration", userId);

        // Get Bot Policy Settings
        var botPolicySettings = _userController.GetUserSettings(userId, UserSettings.BOT_POLICY);
        // As in auto-scheduling, missing settings, key or endpoint throw InvalidOperationException
        // with a message pointing to the bot policy page.
        if (botPolicySettings is null)
        {
            _taskManager.Write("Bot Policy Settings: Not Found.");
            throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
        }

        // Get API Key
        var apiKey = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            _taskManager.Write("Refresh API Key: Not Found.");
            throw new InvalidOperationException("Please put Refresh API Key in Settings -> Policies -> Bot policy");
        }

        var apiEndpoint = botPolicySettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
        if (string.IsNullOrWhiteSpace(apiEndpoint))
        {
            _taskManager.Write("Refresh API Endpoint: Not Found.");
            throw new InvalidOperationException("Please put Refresh API Endpoint in Settings -> Policies -> Bot policy");
        }

        _taskManager.Write("Initiating Refresh of Bot Configuration");

        // API URL
        var url = apiEndpoint + "/api/endpoint/configuration/refresh";

        // The POST is sent with no body; the key header is the only payload.
        var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
        httpRequest.Headers.Add("X-API-Key", apiKey);

        try
        {
            // The 60-second timeout raises TaskCanceledException, which the second handler logs
            // and rethrows.
            using var httpClient = new global::System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            var response = await httpClient.SendAsync(httpRequest);
            // A non-2xx status throws HttpRequestException, which is logged as an error and
            // rethrown.
            response.EnsureSuccessStatusCode();

            _taskManager.Write("Bot Configuration Refresh Successful");
            // The raw response text is returned unparsed to the caller.
            return await response.Content.ReadAsStringAsync();
        }
        catch (HttpRequestException ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
        catch (TaskCanceledException)
        {
            _taskManager.Write("Bot Configuration Refresh Request Timed Out");
            throw;
        }
    }

    /// <summary>
    /// Returns true only when all of these hold: a matching tenant is found, the organization has
    /// positive user and package ids, the package's "Telrivan" setting is true, and the owner's bot
    /// policy is enabled.
    /// </summary>
    public bool IsBotEnabledForTenant(Guid tenantId)
    {
        try
        {
            // The task is started inside the try, so failures from every step, including the
            // lookups, are logged before being rethrown.
            using var task = _taskManager.StartTask("BOT", "IsBotEnabledForTenant", tenantId);

            _taskManager.Write("Fetching All Organization Settings");
            // Settings without a TenantId are skipped, and the rest are matched by comparing the
            // "D"-formatted GUID strings case-insensitively; the first match wins if several
            // organizations share a tenant.
            var settings = _organizationController
                .GetAllOrganizationSettingsWithOrgId<OrganizationO365Settings>("O365Settings")
                .Where(s => s.Item2.TenantId.HasValue)
                .FirstOrDefault(s => s.Item2.TenantId!.Value.ToString("D").EqualsCI(tenantId.ToString("D")));

            // An unknown tenant is a normal false, not an error.
            if (settings is null)
            {
                _taskManager.Write($"Settings with tenant {tenantId} not found.");
                return false;
            }
            else
            {
                _taskManager.Write($"Setting with tenant {tenantId} found.");
            }

            // Item1 of the settings tuple is the organization id, and it is used to load the
            // organization.
            var orgId = settings.Item1;
            _taskManager.Write("Fetching Organization");
            var org = _organizationController.GetOrganization(orgId);

            // A non-positive user or package id means the organization cannot be traced to an
            // owner and package, so the bot is treated as disabled without a log line.
            if (org.UserId <= 0 || org.PackageId <= 0)
            {
                return false;
            }

            var context = _packageController.GetPackageContext(org.PackageId);

            var botManagmentQuotaEnabled = context.HasQuota("Bot.*");
            _taskManager.Write($"botManagmentQuotaEnabled : {botManagmentQuotaEnabled}");

            // A missing "Telrivan" settings record leaves the customer-level flag false, which
            // gives a false result below.
            var po = _packageController.GetPackageSettingsRecord(org.UserId, org.PackageId, "Telrivan");
            bool isBotEnabledCustomerLevel = false;

            if (po is not null)
            {
                isBotEnabledCustomerLevel = po.GetBool("Telrivan");
                _taskManager.Write($"isBotEnabledCustomerLevel : {isBotEnabledCustomerLevel}");
            }

            // The owner's bot policy is consulted only after the customer-level flag has passed.
            if (isBotEnabledCustomerLevel)
            {
                UserSettings? botPolicySettings = _userController.GetUserSettings(org.UserId, UserSettings.BOT_POLICY);
                if (botPolicySettings is null)
                {
                    _taskManager.Write("Bot Policy Settings: Not Found.");
                    return false;
                }
                // The policy flag must equal "True", ignoring case; any other text counts as
                // disabled.
                if (!botPolicySettings[UserSettings.BOT_POLICY_ENABLED].Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
                {
                    _taskManager.Write("Bot Policy disabled");
                    return false;
                }
                return true;
            }

            return false;

        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            throw;
        }
    }
    /// <summary>
    /// Agent models are fetched for the fixed value 1, whatever the caller's user is.
    /// </summary>
    public async Task<List<AgentModelSettingsExt>> GetAgentEndpoints(AgentModelType modelType)
    {

        return await _agentModelsController.GetAgentModels(1, modelType);
    }
    public bool IsAzureTicketSearchConfigured()
    {
        // Settings are read for the fixed value 1 through GetUserSettingsBehalfOfUser rather than
        // for a caller-supplied user.
        var botPolicy = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.BOT_POLICY);

        // Check if bot is globally enabled
        if (!bool.TryParse(botPolicy[UserSettings.BOT_POLICY_ENABLED], out var isEnabled) || !isEnabled)
            return false;

        // Check if Azure Search settings are configured
        var searchEndpoint = botPolicy[UserSettings.BOT_POLICY_AZURE_SEARCH_ENDPOINT];
        // The Azure Search endpoint, key and ticket index name are read from the same policy after
        // the enabled check has passed.
        var searchApiKey = botPolicy[UserSettings.BOT_POLICY_AZURE_SEARCH_API_KEY];
        var searchIndexName = botPolicy[UserSettings.BOT_POLICY_AZURE_SEARCH_TICKET_NAME];

        // All three values must be non-blank; any single blank one makes the search count as not
        // configured.
        return !string.IsNullOrWhiteSpace(searchEndpoint) &&
               !string.IsNullOrWhiteSpace(searchApiKey) &&
               !string.IsNullOrWhiteSpace(searchIndexName);
    }
}
