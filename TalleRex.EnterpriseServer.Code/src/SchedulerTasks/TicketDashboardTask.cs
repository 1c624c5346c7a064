/*
 * Sends a scheduled "ticket dashboard" Teams message to a set of users. DoWorkAsync reads the
 * RECIPIENTS parameter and the schedule ID from the top task and passes both to
 * SendTicketDashboardToRecipientsAsync. That method first calls BuildRecipientEmailsAsync, which
 * merges emails from comma-separated user IDs with the schedule's notification-group recipients,
 * deduplicated case-insensitively. Each email then goes through ValidateRecipient, which resolves
 * it to a UPN, Azure object ID and tenant ID. Results are deduplicated again by object ID, and
 * each survivor is sent one bot message as the security context's user. Failures for one recipient
 * are logged and skipped, while failures outside the per-recipient loops are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Linq;
using NodaTime;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class TicketDashboardTask : SchedulerTask
{
    /// <summary>
    /// Each Defer-wrapped dependency is reached through .Value where it is used; taskManager and
    /// securityContext are used directly.
    /// </summary>
    private readonly Defer<IUserController> userController;
    private readonly Defer<IOrganizationController> organizationController;
    private readonly Defer<IDbContextFactory> dbContextFactory;
    private readonly Defer<IBotController> botController;
    private readonly Defer<INotificationGroupProcessor> notificationGroupProcessor;
    private readonly ITaskManager taskManager;
    /// <summary>
    /// Supplies the user ID passed as the sender of every Teams message sent by this task.
    /// </summary>
    private readonly SecurityContext securityContext;

    public TicketDashboardTask(
        Defer<IUserController> userController,
        Defer<IOrganizationController> organizationController,
        Defer<IDbContextFactory> dbContextFactory,
        Defer<IBotController> botController,
        Defer<INotificationGroupProcessor> notificationGroupProcessor,
        ITaskManager taskManager,
        SecurityContext securityContext)
    {
        this.userController = userController;
        this.organizationController = organizationController;
        this.dbContextFactory = dbContextFactory;
        this.botController = botController;
        this.notificationGroupProcessor = notificationGroupProcessor;
        this.taskManager = taskManager;
        this.securityContext = securityContext;
    }

    /// <summary>
    /// Opens the outer task scope and reads the RECIPIENTS parameter, which becomes an empty string
    /// when absent. The schedule ID it reads is what later links this run to its notification
    /// groups.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        using var task = this.taskManager.StartTask("TICKET_DASHBOARD", "SEND_TICKET_DASHBOARD");

        try
        {
            // Get parameters from the scheduled task
            var recipientsParam = ScheduleTaskParametersHelper.GetStringParameter(this.taskManager.TopTask, "RECIPIENTS", this.taskManager, string.Empty);

            // Get the actual schedule ID from the task context (not from parameters)
            var scheduleId = this.taskManager.TopTask.ScheduleId;

            this.taskManager.Write($"Task parameters - RECIPIENTS: '{recipientsParam}', SCHEDULE ID: {scheduleId}");

            this.taskManager.Write($"Processing started at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");

            await SendTicketDashboardToRecipientsAsync(recipientsParam, scheduleId);

            this.taskManager.Write($"Task completed successfully at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        }
        catch (OperationCanceledException)
        {
            // Cancellation is logged as an ordinary entry, not an error, and rethrown so the run
            // still ends as cancelled.
            this.taskManager.Write("Task was cancelled");
            throw;
        }
        catch (Exception ex)
        {
            // Failures rethrown from the sending step were already logged there, so one failure
            // can appear twice in the task log before being rethrown again.
            this.taskManager.WriteError(ex, "Failed to execute TicketDashboardTask");
            throw;
        }
    }

    /// <summary>
    /// Runs in its own nested SEND_TO_RECIPIENTS scope. It collects emails, validates them into
    /// Teams targets, then sends to each target. Validation and send errors for one recipient never
    /// stop the others.
    /// </summary>
    private async Task SendTicketDashboardToRecipientsAsync(string recipientsParam, int scheduleId)
    {
        using (this.taskManager.StartTask("TICKET_DASHBOARD", "SEND_TO_RECIPIENTS"))
        {
            try
            {
                // Build complete list of recipient emails (both from recipients param and notification group recipients)
                var allRecipientEmails = await BuildRecipientEmailsAsync(recipientsParam, scheduleId);

                // With no emails the method returns before any database context is created, so the
                // run ends with only a warning.
                if (!allRecipientEmails.Any())
                {
                    this.taskManager.WriteWarning("No recipients found from the Recipients field or selected notification groups");
                    return;
                }

                this.taskManager.Write($"Found {allRecipientEmails.Count} unique recipient email(s) to process");

                // Get database context for user validation
                await using var db = this.dbContextFactory.Value.Create();

                // Validate recipients and resolve users
                var validRecipients = new List<(string Email, string AzureObjectId, string AzureTenantId)>();
                // Distinct AzureObjectId set so multi-domain tenants do not trigger duplicate Teams messages
                // (e.g. when two email aliases map to the same Azure AD object).
                var seenAzureObjectIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                this.taskManager.Write("Validating recipients for Teams notifications...");

                // Validation runs sequentially against the single db context created above, which
                // is shared by every ValidateRecipient call.
                foreach (var email in allRecipientEmails)
                {
                    try
                    {
                        // ValidateRecipient returns null after writing its own warning for each
                        // missing link. An exception is logged here and only that email is
                        // skipped.
                        var validatedRecipient = ValidateRecipient(db, email);
                        if (validatedRecipient.HasValue)
                        {
                            // Add returns false for an object ID already collected, so the first
                            // email in list order that reaches a user wins. Later aliases of that
                            // user are skipped.
                            if (!seenAzureObjectIds.Add(validatedRecipient.Value.AzureObjectId))
                            {
                                this.taskManager.Write($"Recipient {validatedRecipient.Value.Email} resolves to an already-processed user - skipping duplicate");
                                continue;
                            }

                            validRecipients.Add(validatedRecipient.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.taskManager.WriteError(ex, $"Error validating recipient '{email}' for Teams notification");
                    }
                }

                this.taskManager.Write($"Validated {validRecipients.Count} recipients out of {allRecipientEmails.Count} for Teams notifications");

                // All emails can fail validation, for example when none has an Exchange account,
                // and then nothing is sent.
                if (!validRecipients.Any())
                {
                    this.taskManager.WriteWarning("No valid recipients found with Exchange accounts and Azure AD configuration");
                    return;
                }

                this.taskManager.Write($"Sending ticket dashboard to {validRecipients.Count} validated users");

                // Send ticket dashboard to validated recipients
                foreach (var recipient in validRecipients)
                {
                    try
                    {
                        // The message text is empty, and the SendTicketDashboard message type is
                        // what the bot receives to choose the content. A false result only
                        // produces a warning, and the loop moves on.
                        var sent = await this.botController.Value.SendTeamsMessageAsync(
                            this.securityContext.User.UserId,
                            recipient.AzureTenantId,
                            recipient.AzureObjectId,
                            string.Empty,
                            messageType: TalleRex.EnterpriseServer.Base.Bot.TelriVanMessageType.SendTicketDashboard);

                        if (sent)
                        {
                            this.taskManager.Write($"Teams Ticket Dashboard Teams message sent to {recipient.Email}");
                        }
                        else
                        {
                            this.taskManager.WriteWarning($"Failed to send Teams Ticket Dashboard Teams message sent to {recipient.Email}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is kept, as a warning, and the remaining
                        // recipients are still sent to.
                        this.taskManager.WriteWarning($"Error sending ticket dashboard event: {ex.Message}");
                    }
                }

                // The count is of recipients attempted, not of successful sends.
                this.taskManager.Write($"Ticket dashboard sending completed - {validRecipients.Count} recipients processed");
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the per-recipient loops, such as building the
                // email list or creating the db context.
                this.taskManager.WriteError(ex, "Failed to send ticket dashboard to recipients");
                throw;
            }
        }
    }

    /// <summary>
    /// Parses RECIPIENTS as comma-separated user IDs, keeping only positive integers: "12, abc,
    /// -3,,7" gives [12, 7]. It resolves those IDs to emails and then adds the schedule's
    /// notification-group emails. Duplicate IDs are not removed here, but the email set absorbs
    /// them.
    /// </summary>
    private async Task<List<string>> BuildRecipientEmailsAsync(string recipientsParam, int scheduleId)
    {
        // Dedupe by exact email so a recipient listed in both the Recipients field and a linked
        // notification group does not receive a duplicate Teams message.
        var emails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // 1. Get recipient user IDs from Recipients parameter
        var recipientUserIds = (recipientsParam ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(x => int.TryParse(x.Trim(), out var id) ? id : 0)
            .Where(x => x > 0)
            .ToList();

        this.taskManager.Write($"Found {recipientUserIds.Count} direct recipient user ID(s)");

        // 2. Resolve user IDs to emails from Recipients param
        foreach (var userId in recipientUserIds)
        {
            try
            {
                // A null user makes user?.Email null, so it is treated like a user without an
                // email and skipped.
                var user = this.userController.Value.GetUser(userId);
                if (string.IsNullOrWhiteSpace(user?.Email))
                {
                    this.taskManager.WriteWarning($"Direct recipient user ID {userId} has no email - skipping");
                    continue;
                }

                // Emails are trimmed before insertion. A second user ID that maps to an address
                // already present is dropped without any log line.
                if (emails.Add(user.Email.Trim()))
                {
                    this.taskManager.Write($"Direct recipient user ID {userId}: {user.Email}");
                }
            }
            catch (Exception ex)
            {
                this.taskManager.WriteError(ex, $"Error resolving direct recipient user ID {userId}");
            }
        }

        // 3. Get emails from selected notification groups
        try
        {
            // A failure here is only a warning, and the direct recipients gathered above are still
            // returned.
            var notificationGroupRecipients = await this.notificationGroupProcessor.Value
                .GetScheduleNotificationGroupRecipients(scheduleId);

            this.taskManager.Write($"Found {notificationGroupRecipients.Length} recipient(s) from selected notification groups");

            foreach (var recipient in notificationGroupRecipients)
            {
                // Group recipients with a blank email are skipped silently.
                if (!string.IsNullOrWhiteSpace(recipient.Email))
                {
                    if (emails.Add(recipient.Email.Trim()))
                    {
                        this.taskManager.Write($"Notification group recipient: {recipient.Email}");
                    }
                    else
                    {
                        this.taskManager.Write($"Notification group recipient {recipient.Email} already included via the Recipients field - skipping duplicate");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            this.taskManager.WriteWarning($"Error retrieving notification group recipients for schedule ID {scheduleId}: {ex.Message}");
        }

        // HashSet enumeration order is unspecified, so the list need not follow the order of the
        // inputs.
        return emails.ToList();
    }

    /// <summary>
    /// Walks from the email to a Teams target in four steps: linked account, Exchange account row
    /// with a PeerId, Azure object ID, and the organization's tenant ID. It returns null with a
    /// warning at the first step that fails.
    /// </summary>
    private (string Email, string AzureObjectId, string AzureTenantId)? ValidateRecipient(Data.Entity.EnterpriseServerContext db, string email)
    {
        // Get organization user account by email
        var linkedAccount = this.organizationController.Value.GetAccountByEmail(email);
        if (linkedAccount == null)
        {
            this.taskManager.WriteWarning($"No linked account found for email: {email}");
            return null;
        }

        this.taskManager.Write($"Found linked account: AccountId={linkedAccount.AccountId}, ItemId={linkedAccount.ItemId}");

        // Get organization settings for tenant ID validation
        var organizationSettings = this.organizationController.Value.GetOrganizationO365Settings(linkedAccount.ItemId);

        // Find the corresponding Exchange account entity to get UserPrincipalName
        var exchangeAccount = db.OpenCryptoKey(() =>
            db.ExchangeAccountsDecrypted
                .FirstOrDefault(x => x.AccountID == linkedAccount.AccountId && x.PeerId.HasValue));

        // The lookup above runs inside db.OpenCryptoKey over ExchangeAccountsDecrypted. Only a row
        // with the linked AccountID and a non-null PeerId counts.
        if (exchangeAccount == null)
        {
            this.taskManager.WriteWarning($"Recipient {email} does not have Exchange account - skipping");
            return null;
        }

        // Check if account has Azure AD configured
        var exchangeUserAccount = this.organizationController.Value.GetAccount(exchangeAccount.ItemID, exchangeAccount.AccountID, false);
        // The Azure object ID comes from a fresh account read keyed by the Exchange row's ItemID
        // and AccountID, not from the linked account.
        var azureObjectId = exchangeUserAccount?.AzureObjectId;

        if (string.IsNullOrWhiteSpace(azureObjectId))
        {
            this.taskManager.WriteWarning($"User {exchangeAccount.UserPrincipalName} does not have Azure AD account configured - skipping Teams notification");
            return null;
        }

        // "D" formats the tenant GUID as 32 hex digits in hyphenated 8-4-4-4-12 groups. A null
        // TenantId yields null, and the recipient is skipped.
        var azureTenantId = organizationSettings.TenantId?.ToString("D");
        if (string.IsNullOrWhiteSpace(azureTenantId))
        {
            this.taskManager.WriteWarning($"User {exchangeAccount.UserPrincipalName} organization does not have Azure Tenant configured - skipping Teams notification");
            return null;
        }
        
        this.taskManager.Write($"User {exchangeAccount.UserPrincipalName} validated successfully for Teams notification");
        // The first element is the UserPrincipalName, not the input email, so later log lines name
        // the UPN.
        return (exchangeAccount.UserPrincipalName, azureObjectId, azureTenantId);
    }
}
