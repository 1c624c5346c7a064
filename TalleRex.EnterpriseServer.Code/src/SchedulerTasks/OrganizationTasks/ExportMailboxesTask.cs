/*
 * Runs one scheduled mailbox export. It reads its settings from the top task's parameters, exports
 * the mailbox from Exchange Online, from on-premises Exchange, or from both, depending on two
 * flags and the account type, and emails a result summary to the user named by DELETED_BY_ID. The
 * online path goes through ExportExchangeOnlineMailbox, which checks export permissions before
 * exporting. The on-premises path calls the organization controller. A failure in either path sets
 * the summary to "with Errors" and is then thrown as MailboxArchivingException, which the task's
 * own catch writes to the log. In every outcome the account status is set back to Active, and the
 * one-time schedule can be removed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <summary>
/// Everything the task needs arrives through the constructor. It keeps no state between runs, apart
/// from these references.
/// </summary>
public class ExportMailboxesTask : SchedulerTask
{
    /// <summary>
    /// These are the parameter names read from the top task through GetParamValue.
    /// </summary>
    private const string ITEM_ID = "ITEM_ID";
    private const string MAILBOX_SMTP_ADDRESS = "MAILBOX_SMTP_ADDRESS";
    private const string STORE_PATH = "STORE_PATH";
    private const string MAILBOX_TYPE = "MAILBOX_TYPE";
    private const string ARCHIVE_ONLINE_MAILBOX = "ARCHIVE_ONLINE_MAILBOX";
    private const string ARCHIVE_MAILBOX = "ARCHIVE_MAILBOX";
    private const string ARCHIVES_LINK = "ARCHIVES_LINK";
    private const string REMOVE_SCHEDULE_AFTER_EXECUTION = "REMOVE_SCHEDULE_AFTER_EXECUTION";
    private const string DELETED_BY_ID = "DELETED_BY_ID";
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;

    public ExportMailboxesTask(
        Defer<IUserController> userController,
        Defer<IPackageController> packageController,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IOrganizationController> organizationController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        ITaskManager taskManager,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        Defer<ISchedulerController> schedulerController,
        Defer<IMailHelper> mailHelper)
    {
        _mailHelper = mailHelper;
        _taskManager = taskManager;
        _userController = userController;
        _packageController = packageController;
        _exchangeServerController = exchangeServerController;
        _organizationController = organizationController;
        _exchangeOnlineController = exchangeOnlineController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _schedulerController = schedulerController;
    }

    /// <summary>
    /// The method returns normally after any error except cancellation. Failures show only in the
    /// task log.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        // The only await is on a task that has already completed, so everything after it runs
        // synchronously on the caller's thread.
        await Task.CompletedTask;
        // These two are declared outside the try so the finally block can use them. If an earlier
        // parameter read throws, finally sees an empty address and false.
        var mailboxSmtpAddress = string.Empty;
        var removeScheduleAfterExecution = false;

        try
        {
            _taskManager.Write("Start ExportExchangeOnlineMailbox");

            var topTask = _taskManager.TopTask;

            mailboxSmtpAddress = topTask.GetParamValue(MAILBOX_SMTP_ADDRESS).ToString();
            var storePath = topTask.GetParamValue(STORE_PATH).ToString();

            // Only a value equal to the enum name Archive picks the archive mailbox. Any other
            // value exports the main mailbox.
            var isArchiveMailbox = topTask.GetParamValue(MAILBOX_TYPE).ToString() ==
                                   ExchangeOnlineMailboxType.Archive.ToString();
            // A non-numeric ITEM_ID throws FormatException here, which the generic catch logs.
            var itemId = int.Parse(topTask.GetParamValue(ITEM_ID).ToString(), CultureInfo.InvariantCulture);
            removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(
                topTask.GetParamValue(REMOVE_SCHEDULE_AFTER_EXECUTION), false);
            var enableMailboxArchiving =
                EsCodeCommonUtils.ParseBool(topTask.GetParamValue(ARCHIVE_MAILBOX), false);

            var enableOnlineMailboxArchiving = EsCodeCommonUtils.ParseBool(
                topTask.GetParamValue(ARCHIVE_ONLINE_MAILBOX), false);

            var archivesLink = topTask.GetParamValue(ARCHIVES_LINK).ToString();
            var deletedBy = Convert.ToInt32(_taskManager.TopTask.GetParamValue(DELETED_BY_ID),
                CultureInfo.InvariantCulture);

            // The Email of this user becomes the notification recipient. If the lookup returns
            // null, the Email access below throws and the run ends in the error log.
            var whoDeletedExists = _userController.Value.GetUserInternally(deletedBy);

            _taskManager.WriteParameter("ItemId", itemId);
            _taskManager.WriteParameter("mailboxSmtpAddress", mailboxSmtpAddress);
            _taskManager.WriteParameter("enableMailboxArchiving", enableMailboxArchiving);
            _taskManager.WriteParameter("enableOnlineMailboxArchiving", enableOnlineMailboxArchiving);
            _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);
            _taskManager.WriteParameter("deletedBy", deletedBy);
            _taskManager.WriteParameter("sendMessageToUser.Email", whoDeletedExists.Email);

            // The package owner supplies the mail template, the CSS settings and the logged user
            // name.
            var packageOwner = _packageController.Value.GetPackageOwner(topTask.PackageId);

            // List.Find returns the first account that is not a public folder, or null. A null
            // result makes the AccountId access below throw.
            var account = _exchangeServerController.Value.GetAccountsByAccountName(mailboxSmtpAddress)
                .Find(a => a.AccountType != ExchangeAccountType.PublicFolder);
            var org = _organizationController.Value.GetOrganization(itemId, false);

            var accountSettings = _organizationController.Value.GetUserGeneralSettings(itemId, account.AccountId);

            _taskManager.WriteParameter("account.AccountId", account.AccountId);
            _taskManager.WriteParameter("user", packageOwner.Username);


            var wasExportOnline = false;
            var isSuccess = true;
            // Online export needs both the flag and an O365 account. If the online mailbox lookup
            // returns null, nothing is exported online and isSuccess stays true.
            if (enableOnlineMailboxArchiving && accountSettings.IsO365Account)
            {
                _taskManager.Write("IsO365Account");
                var mailboxExists = _exchangeOnlineController.Value.GetExchangeOnlineMailbox(itemId,
                    mailboxSmtpAddress);

                if (mailboxExists != null)
                {
                    _taskManager.Write("mailboxExists");
                    isSuccess = ExportExchangeOnlineMailbox(itemId, mailboxSmtpAddress, isArchiveMailbox,
                        storePath);
                    wasExportOnline = true;
                }
            }

            // If this call throws, the on-premises export, the notification and the error check
            // are all skipped. The finally block still runs.
            _taskManager.InterruptionPoint();

            var wasExport = false;
            var isResultSuccess = true;
            // On-premises export runs only when IsUserOrOnlineMailbox is false for the account
            // type. A null result from ExportMailbox counts as failure.
            if (enableMailboxArchiving && !account.AccountType.IsUserOrOnlineMailbox())
            {
                _taskManager.Write("Not User/OnlineMailbox - exporting the on-premises mailbox");
                wasExport = true;

                var resultInfo = _organizationController.Value.ExportMailbox(org, account, itemId);

                if (resultInfo == null)
                {
                    isResultSuccess = false;
                }
            }

            _taskManager.Write("resultInfo");

            // For example, if the online export fails and the on-premises export succeeds, the
            // result is "with Errors".
            var resultInfoString = isResultSuccess == false || isSuccess == false
                ? "with Errors"
                : "Success";

            // Both exports give "Online and Onpremise", on-premises only gives "Onpremise", online
            // only gives "Online", and neither gives an empty string.
            var mailboxTypeString = wasExportOnline && wasExport ? "Online and Onpremise" :
                wasExport ? "Onpremise" : wasExportOnline ? "Online" : "";

            _taskManager.WriteParameter("mailboxType", mailboxTypeString);

            // A notification goes out only when at least one export was attempted, whatever its
            // result.
            if (wasExportOnline || wasExport)
            {
                _taskManager.Write("SendMailNotification");
                SendMailNotification(new SendNotificationOptions
                {
                    User = packageOwner, Email = whoDeletedExists.Email, SmtpMailboxAddress = mailboxSmtpAddress,
                    MailboxType = mailboxTypeString, ResultInfo = resultInfoString, ItemId = itemId,
                    AccountId = account.AccountId,
                    ArchivesLink = archivesLink
                });
            }

            // The throw comes after the notification, so the recipient still gets the report. The
            // generic catch below records it in the task log.
            if (!isResultSuccess || !isSuccess)
            {
                throw new MailboxArchivingException("Error acquired on mailbox archiving");
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so it propagates instead of being logged as an ordinary
            // error.
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            // This runs on success, on error and on cancellation.
            if (removeScheduleAfterExecution)
            {
                _taskManager.TryDeleteOneTimeSchedule(_taskManager.TopTask);
            }

            // If the address was never read, an empty string is passed here.
            _exchangeServerController.Value.UpdateAccountStatus(mailboxSmtpAddress, ExchangeAccountStatus.Active);
        }

        _taskManager.Write("End ExportExchangeOnlineMailbox");
    }

    /// <summary>
    /// On cancel, deletion of the one-time schedule is attempted whatever
    /// REMOVE_SCHEDULE_AFTER_EXECUTION says. A null task skips the deletion.
    /// </summary>
    public override void OnCancel(BackgroundTask backgroundTask)
    {
        if (backgroundTask != null)
        {
            _taskManager.TryDeleteOneTimeSchedule(backgroundTask);
        }

        base.OnCancel(backgroundTask);
    }

    /// <summary>
    /// Returns true when nothing is missing. Missing permissions are logged and give false. If the
    /// check itself throws, it logs a warning and returns true, so the export is still tried.
    /// </summary>
    private bool MailboxArchiveExportPermissionsGranted(int itemId)
    {
        try
        {
            var missing = _microsoftOnlineServicesController.Value.GetMissingMailboxArchiveExportPermissions(itemId);

            if (missing.Length == 0)
            {
                return true;
            }

            _taskManager.WriteError(MicrosoftOnlineServicesController.MailboxArchiveExportPermissionsMessage(missing));
            return false;
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(ex, "Could not verify the Exchange Online mailbox export permissions; continuing.");

            return true;
        }
    }

    /// <summary>
    /// Returns false without exporting when permissions are missing. Otherwise it returns the
    /// export's IsSuccess. The bad-items count is logged but never changes the return value.
    /// </summary>
    private bool ExportExchangeOnlineMailbox(int itemId, string mailboxSmtpAddress, bool isArchiveMailbox,
        string storePath)
    {
        var noErrors = true;

        if (!MailboxArchiveExportPermissionsGranted(itemId))
        {
            return false;
        }

        var resultObject = _microsoftOnlineServicesController.Value.ExportExchangeOnlineMailbox(itemId,
            mailboxSmtpAddress, out var badItemsCount, (logLine, sev) =>
            {
                // The folder name comes from a per-thread named data slot. When the slot is unset,
                // GetData yields null and the folder part of the prefix is left out.
                var folderName = Thread.GetData(Thread.GetNamedDataSlot("MailFolderName"))?.ToString();
                // Each line is prefixed with the thread id padded to two digits. Thread 7 working
                // in folder Inbox gives "T07-Inbox. text", and thread 7 with no folder gives "T07
                // text". Severities other than these three are dropped.
                switch (sev)
                {
                    case MicrosoftOnlineServices.MailboxArchiving.LogActionSeverity.Info:
                        _taskManager.Write(
                            $"T{Thread.CurrentThread.ManagedThreadId:00}{(folderName.IsNullOrEmpty() ? "" : $"-{folderName}.")} {logLine}");
                        break;
                    case MicrosoftOnlineServices.MailboxArchiving.LogActionSeverity.Warning:
                        _taskManager.WriteWarning(
                            $"T{Thread.CurrentThread.ManagedThreadId:00}{(folderName.IsNullOrEmpty() ? "" : $"-{folderName}.")} {logLine}");
                        break;
                    case MicrosoftOnlineServices.MailboxArchiving.LogActionSeverity.Error:
                        _taskManager.WriteError(
                            $"T{Thread.CurrentThread.ManagedThreadId:00}{(folderName.IsNullOrEmpty() ? "" : $"-{folderName}.")} {logLine}");
                        break;
                }
            }, isArchiveMailbox ? ExchangeOnlineMailboxType.Archive : ExchangeOnlineMailboxType.Main, storePath, false);

        if (!resultObject.IsSuccess)
        {
            noErrors = false;
            foreach (var error in resultObject.ErrorCodes)
            {
                _taskManager.WriteError(error);
            }
        }

        // A count of 301 logs this error. A count of 300 does not.
        if (badItemsCount > 300)
        {
            _taskManager.WriteError($"Number of Missed and bad Mailbox Items ({badItemsCount}) exceed 300 limit.");
        }

        return noErrors;
    }

    /// <summary>
    /// Loads the "MailboxArchiveResultMessage" template of the package owner. It fills the subject
    /// by plain case-insensitive replacement and evaluates the HTML body with a hashtable that
    /// includes the archive list.
    /// </summary>
    private void SendMailNotification(SendNotificationOptions sendNotificationOptions)
    {
        _taskManager.Write("SendMailboxArchiveResultNotification");

        var archivedMailboxArchivePath = _userController.Value.GetMailTemplate(
            sendNotificationOptions.User.UserId,
            "MailboxArchiveResultMessage");

        var from = archivedMailboxArchivePath.From;

        var subject = archivedMailboxArchivePath.Subject
            .Replace("#MailboxType#", sendNotificationOptions.MailboxType, StringComparison.InvariantCultureIgnoreCase)
            .Replace("#SmtpMailboxAddress#", sendNotificationOptions.SmtpMailboxAddress,
                StringComparison.InvariantCultureIgnoreCase)
            .Replace("#ResultInfo#", sendNotificationOptions.ResultInfo,
                StringComparison.InvariantCultureIgnoreCase);

        var body = archivedMailboxArchivePath.HtmlBody;

        var resultDataHashTable = new TemplateHashtable(
            sendNotificationOptions.User,
            _userController.Value,
            _organizationController.Value)
        {
            ["MailboxType"] = sendNotificationOptions.MailboxType,
            ["SmtpMailboxAddress"] = sendNotificationOptions.SmtpMailboxAddress,
            ["ResultInfo"] = sendNotificationOptions.ResultInfo
        };

        // A relative or malformed ArchivesLink throws UriFormatException here. That ends
        // DoWorkAsync in its generic catch before the error check runs.
        var webUri = new Uri(sendNotificationOptions.ArchivesLink);
        var exchangeAccountArchives = _organizationController.Value
            .GetExchangeAccountArchives(sendNotificationOptions.ItemId, sendNotificationOptions.AccountId);

        // Each returned archive object is changed in place. Only the scheme, host and port of
        // ArchivesLink are kept, and the escaped original path becomes the filePath query value.
        exchangeAccountArchives.ForEach(a =>
        {
            a.ArchivePath = webUri.GetLeftPart(UriPartial.Authority) + "/Handlers/DownloadHandler.ashx" +
                            $"?filePath={Uri.EscapeDataString(a.ArchivePath)}";
        });

        // Sizes are in binary megabytes with no decimals: 5,242,880 bytes shows as "5 Mb" and
        // 1,572,864 bytes rounds to "2 Mb". The date uses the current culture's short pattern,
        // followed by "(UTC)".
        resultDataHashTable["Archives"] = exchangeAccountArchives.Select(a =>
            (a.ArchivePath, a.Name, $"{a.Size / 1024d / 1024d:N0} Mb", $"{a.Date:g} (UTC)")).ToList();

        var bodyToSend = _packageController.Value.EvaluateTemplate(body, resultDataHashTable);
        var priority = archivedMailboxArchivePath.Priority;

        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("email", sendNotificationOptions.Email);
        _taskManager.WriteParameter("subject", subject);

        // CC is null and the HTML flag is always true, which matches the HTML body used above.
        var messageResult = _mailHelper.Value.SendMessage(
            from,
            sendNotificationOptions.Email,
            null,
            subject,
            bodyToSend,
            _userController.Value.GetUserGlobalMailCSSSettings(sendNotificationOptions.User.UserId),
            priority,
            true);

        // Zero means the message was sent. Any other code is logged as an error and never thrown,
        // so a failed mail does not fail the task.
        if (messageResult == 0)
        {
            _taskManager.Write("SendMailboxArchiveResultNotification OK");
        }
        else
        {
            _taskManager.WriteError("SendMailboxArchiveResultNotification error ", "error code",
                messageResult.ToString(CultureInfo.InvariantCulture));
        }

        _taskManager.WriteParameter("", messageResult);

        _taskManager.Write("End SendMailboxArchiveResultNotification");
    }
}

public class MailboxArchivingException(string message) : Exception(message);
