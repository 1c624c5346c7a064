/*
 * Runs one Azure AD user import for an organization and emails the outcome. DoWorkAsync reads its
 * inputs from the top background task's parameters and turns the JSON user array into
 * ExchangeAccount objects carrying only UserPrincipalName and DisplayName. It then resolves the
 * selected user, the organization and its package owner, and hands the list to ImportO365Users.
 * The finally block runs on success, failure and cancellation alike. It clears the organization's
 * AADUsersImportPending flag, writes the End log line, mails the result through SendNotifyMessage
 * and deletes the schedule record.
 */
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <inheritdoc />
public class AzureADUsersImportTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
    /// <summary>
    ///     Task ID to be added to the tasks when they are created
    /// </summary>
    public const string ScheduleTaskId = "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS";

    /// <summary>
    ///     Parameter ID should be shown in the scheduled job parameters
    /// </summary>
    public const string ItemIDParameter = "ITEM_ID";

    /// <summary>
    ///     Array of <see cref="global::TalleRex.EnterpriseServer.Base.Azure.AzureADImportedUser" /> for add to organization
    /// </summary>
    public const string ExchangeAccountsSerializedParameter = "EXCHANE_ACCOUNTS_SERIALIZED";

    /// <summary>
    ///     ID of Exchange organization mailbox plan
    /// </summary>
    public const string LocationIdParameter = "LOCATION_ID";

    /// <summary>
    ///     ID of Microsoft 365 level will be set for imported users
    /// </summary>
    public const string ServiceLevelIdParameter = "SERVICE_LEVEL_ID";

    /// <summary>
    ///     ID of user on APP who send import request
    /// </summary>
    public const string SelectedUserIdParameter = "SELECTED_USER_ID";

    /// <summary>
    ///     Email of the user on APP who send import request
    /// </summary>
    public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

    /// <summary>
    ///     Is imported users must reset password on first LogOn
    /// </summary>
    public const string ForceResetPasswordParameter = "FORCE_RESET_PASSWORD";

    private readonly IDataProvider _dataProvider;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<HostedSolution.IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly SecurityContext _securityContext;
    private readonly ITaskManager _taskManager;
    private readonly Defer<Users.IUserController> _userController;

    /// <inheritdoc />
    public AzureADUsersImportTask(SecurityContext securityContext, Defer<Users.IUserController> userController,
        Defer<HostedSolution.IOrganizationController> organizationController, Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper, IDataProvider dataProvider, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        ITaskManager taskManager)
    {
        _dataProvider = dataProvider;
        _mailHelper = mailHelper;
        _taskManager = taskManager;
        _securityContext = securityContext;
        _userController = userController;
        _organizationController = organizationController;
        _packageController = packageController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
    }

    /// <inheritdoc />
    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;

        // Declared outside the try so the finally block can read them. If parsing fails early,
        // organizationId stays 0, customer stays null and schedulerEmail stays empty, and
        // SendNotifyMessage then falls back to the package owner.
        Base.Users.UserInfo customer = null;
        var organizationId = 0;
        var schedulerEmail = "";

        // Starts as a fresh result rather than null, so the finally block can read IsSuccess and
        // InfoMessages even when the import was never reached.
        var result = new Providers.Base.ResultObjects.IntResult();
        var backgroundTask = _taskManager.TopTask;
        try
        {
            _taskManager.Write("Start AzureADUsersImportTask");

            // A missing parameter makes ToString throw NullReferenceException, and a non-numeric
            // value makes int.Parse throw FormatException. Both are caught below, so the finally
            // block still clears the flag and sends the mail.
            organizationId = int.Parse(backgroundTask.GetParamValue(ItemIDParameter).ToString());
            var exchangeAccounts = backgroundTask.GetParamValue(ExchangeAccountsSerializedParameter).ToString();
            var locationId = int.Parse(backgroundTask.GetParamValue(LocationIdParameter).ToString());
            var serviceLevelId = int.Parse(backgroundTask.GetParamValue(ServiceLevelIdParameter).ToString());
            var selectedUserId = int.Parse(backgroundTask.GetParamValue(SelectedUserIdParameter).ToString());
            // Only this parameter is optional: a null value becomes "false". bool.Parse accepts
            // "true" or "false" in any letter case and throws FormatException on anything else.
            var forceResetPassword = bool.Parse(backgroundTask.GetParamValue(ForceResetPasswordParameter)?.ToString() ?? "false");
            schedulerEmail = backgroundTask.GetParamValue(InitiatorEmailParameter).ToString();

            // The JSON must be an array of AzureADImportedUser; each element keeps only its UPN
            // and display name for the import.
            var exchangeAccountsList =
                JsonConvert
                    .DeserializeObject<global::TalleRex.EnterpriseServer.Base.Azure.AzureADImportedUser[]>(exchangeAccounts)
                    .Select(user => new Providers.Base.HostedSolution.ExchangeAccount
                    {
                        UserPrincipalName = user.UserPrincipalName,
                        DisplayName = user.DisplayName
                    }).ToList();

            var selectedUser = _userController.Value.GetUser(selectedUserId);

            _taskManager.WriteParameter("itemId", organizationId);
            _taskManager.WriteParameter("locationId", locationId);
            _taskManager.WriteParameter("serviceLevelId", serviceLevelId);
            _taskManager.WriteParameter("selectedUserId", selectedUserId);
            _taskManager.WriteParameter("forceResetPassword", forceResetPassword);
            // Joins the UPNs into one log value, for example ["a@x","b@x"] gives "a@x;b@x;" and,
            // after TrimEnd, "a@x;b@x".
            _taskManager.WriteParameter("accounts", exchangeAccountsList.Select(a => a.UserPrincipalName).Aggregate("", (upns, upn) => upns + upn + ";").TrimEnd(';'));

            var organization = _organizationController.Value.GetOrganization(organizationId);
            // The organization's package owner becomes the customer whose mail template and
            // details fill the notification.
            customer = _packageController.Value.GetPackageOwner(organization.PackageId);

            result = _microsoftOnlineServicesController.Value.ImportO365Users(organizationId, exchangeAccountsList.ToList(), locationId, serviceLevelId, selectedUser,
                forceResetPassword);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown for the scheduler, but the finally block below still runs
            // first.
            throw;
        }
        catch (Exception ex)
        {
            // Other errors are logged and swallowed, so result keeps its initial value and the
            // notification is still sent.
            _taskManager.WriteError(ex);
        }
        finally
        {
            // Set flag AADUsersImportPending to false
            var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organizationId);
            // Read-modify-write of the whole settings object, done on every outcome so the pending
            // flag is cleared after this run.
            organizationO365Settings.AADUsersImportPending = false;
            _organizationController.Value.UpdateOrganizationO365Settings(organizationId, organizationO365Settings);

            _taskManager.Write("End AzureADUsersImportTask");

            // Send result message to User
            var isFail = !result.IsSuccess;
            // The mail goes out whether or not the import succeeded; isFail selects "Fail" or
            // "Success" in the template.
            SendNotifyMessage(result.InfoMessages, isFail, customer, schedulerEmail);

            // Runs last, after the notification, and removes the schedule identified by the
            // running task's ScheduleId.
            _dataProvider.DeleteSchedule(1, backgroundTask.ScheduleId);
        }
    }

    /// <summary>
    /// Builds the "AADUsersImportLetter" mail from the customer's template. The package owner of
    /// the top task decides HTML versus text and the CSS settings, and it also stands in for a null
    /// customer.
    /// </summary>
    private void SendNotifyMessage(List<string> logRecords, bool isFail, Base.Users.UserInfo customer, string initiatorEmail)
    {
        var owner = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);
        var isHtmlMail = owner.HtmlMail;
        customer ??= owner;

        var letter = _userController.Value.GetMailTemplate(customer.UserId, "AADUsersImportLetter");
        var from = letter.From;
        var cc = letter.CC;
        var subject = letter.Subject;
        var priority = letter.Priority;
        var body = isHtmlMail ? letter.HtmlBody : letter.TextBody;

        var hash = new UsersLogInfoLetter
        {
            Customer = customer,
            Result = isFail ? "Fail" : "Success",
            UsersLogInfo = logRecords.Select(r =>
                {
                    var record = new UsersLogInfoLetter.UserLogInfo();
                    // Each log record is "UPN|text", for example "a@x|Created" gives UPN "a@x" and
                    // Text "Created". A record without '|' throws IndexOutOfRangeException, and
                    // any segments after the second are ignored.
                    var parts = r.Split('|');
                    record.UserPrincipalName = parts[0];
                    record.Text = parts[1];
                    return record;
                })
                .ToList()
        }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

        // Subject and body are both evaluated against the same hashtable built from the letter
        // model.
        subject = _packageController.Value.EvaluateTemplate(subject, hash);
        body = _packageController.Value.EvaluateTemplate(body, hash);
        // Prefers the initiator's address: "" or null sends to owner.Email instead.
        var to = string.IsNullOrEmpty(initiatorEmail) ? owner.Email : initiatorEmail;
        _taskManager.WriteParameter("to", to);
        _taskManager.WriteParameter("subject", subject);
        _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(owner.UserId), priority, isHtmlMail);
    }
}
