/*
 * Finds empty distribution lists in on-premise Exchange and Exchange Online for the organizations
 * under a package, can make their managers members, and builds Excel reports that are uploaded
 * through ReportBlobUploadHelper and emailed to an admin address, to customers and to group
 * managers. GenerateEmptyDistributionListsReport first builds one list of per-organization entries
 * in GetReportData, then hands that same list to the admin, customer and group-manager senders in
 * that order. The distribution list models in those entries are changed in place: ManagedBy may be
 * replaced and ManagerAddedAsMember set, so the reports show what the member-adding step did.
 * AddManagersAsMembersOfEmptyGroups is a separate entry point that runs inside its own task,
 * decides per organization whether to act, and collects its messages in a ResultObject. Almost
 * every step catches and logs its own exceptions, so one failing organization, list or manager
 * does not end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport;

/// <summary>
/// Each Defer dependency is reached through its Value property at the point of use. The plain
/// ITaskManager receives all log, warning, error and task-parameter output.
/// </summary>
public class EmptyDistributionListsService : IEmptyDistributionListsService
{
    /// <summary>
    /// Attachment file name shared by the admin, customer and group-manager letters.
    /// </summary>
    private const string ReportName = "EmptyDistributionLists.xlsx";
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly IReportBlobService _reportBlobService;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;

    public EmptyDistributionListsService(
        ITaskManager taskManager,
        Defer<IOrganizationController> organizationController,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<IUserController> userController,
        IReportBlobService reportBlobService)
    {
        _taskManager = taskManager;
        _organizationController = organizationController;
        _packageController = packageController;
        _mailHelper = mailHelper;
        _exchangeServerController = exchangeServerController;
        _exchangeOnlineController = exchangeOnlineController;
        _userController = userController;
        _reportBlobService = reportBlobService;
    }

    /// <summary>
    /// Runs the whole report job. The owner of parentPackageId is the sender account and the
    /// fallback user for every letter. The weekday is read once, so both weekday checks compare
    /// against the same value. Report data is gathered first, because that step may add managers as
    /// members when assingManagerAsMember is set, and the reports should show it. Each sender
    /// catches its own exceptions, so a failed admin letter does not stop the customer or
    /// group-manager letters.
    /// </summary>
    public async Task GenerateEmptyDistributionListsReport(ScheduleType scheduleType, int parentPackageId,
        string emailToNotify, int singleOrgItemId, bool assingManagerAsMember)
    {
        // get space owner
        var user = _packageController.Value.GetPackageOwner(parentPackageId);
        _taskManager.WriteParameter("user", user.Username);

        // DayOfWeek casts to 0 for Sunday through 6 for Saturday, using local server time. This is
        // the scale the parsed policy and organization weekday settings use.
        var currentDayOfWeek = (int)DateTime.Now.DayOfWeek;
        var reportData = GetReportData(user, parentPackageId, singleOrgItemId, assingManagerAsMember);

        await GenerateReportAndSendLetterForAdminAsync(user, emailToNotify, reportData);
        await GenerateReportAndSendLetterForCustomersAsync(scheduleType, currentDayOfWeek, user, reportData);
        await GenerateReportAndSendLetterForGroupManagersAsync(scheduleType, currentDayOfWeek, user, reportData);
    }

    /// <summary>
    /// Public variant that only adds managers as members; no report is built or sent. With testMode
    /// set, nothing is changed in Exchange and no notifications go out, but the same info messages
    /// are still written, so a test run lists what would happen.
    /// </summary>
    public ResultObject AddManagersAsMembersOfEmptyGroups(int parentPackageId, bool testMode)
    {
        using (_taskManager.StartTask("EXCHANGE_ONLINE", "AddManagersAsMembersOfEmptyGroups"))
        {
            var result = new ResultObject { IsSuccess = true };

            // get space owner
            var user = _packageController.Value.GetPackageOwner(parentPackageId);
            _taskManager.WriteParameter("user", user.Username);

            // getting exchange policy to check whether to add manager as member of empty distribution group or not
            var userSettings = _userController.Value.GetUserSettings(user.UserId, UserSettings.EXCHANGE_POLICY);
            // The owner's exchange policy is the fallback for organizations that have no explicit
            // AddManagerAsMember setting.
            var exchangePolicy = new ExchangePolicy(userSettings);

            // get all organizations
            _organizationController.Value.ProcessActionForAllOrganizations(
                user.UserId,
                (orgItemId, _, _) =>
                {
                    try
                    {
                        var ogrGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(orgItemId);
                        // An explicit organization setting wins over the policy. true means act.
                        // null (or no settings at all) defers to the policy flag. false means
                        // skip, even when the policy flag is true.
                        if ((ogrGeneralSettings?.AddManagerAsMember == true) ||
                            ((ogrGeneralSettings?.AddManagerAsMember == null
                              && exchangePolicy.AddManagerAsMemberForEmptyDistributionGroup)))
                        {
                            // Checked once per qualifying organization, before anything is read
                            // from or written to that organization.
                            _taskManager.InterruptionPoint();

                            var org = _organizationController.Value.GetOrganization(orgItemId);
                            // When this is null, AddManagerToDistributionList falls back to the
                            // Exchange account whose name is the email of the organization's
                            // package owner.
                            var defaultManagerAccountId = ogrGeneralSettings?.DefaultDistributionListManagerAccountId;

                            // The organization's own PackageId is used, not parentPackageId,
                            // because the service-existence checks in the list getters are per
                            // package.
                            AddManagersAsMembersOfEmptyGroups(orgItemId, org.PackageId, result, user, testMode, defaultManagerAccountId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catching here keeps the loop going over the remaining organizations. The
                        // failure is recorded in the result and also logged.
                        result.AddError($"OrgItemId: {orgItemId}", ex);

                        _taskManager.WriteError(ex, $"Error on AddManagersAsMembersOfEmptyGroups for orgItemId: {orgItemId}");
                    }
                });

            return result;
        }
    }

    /// <summary>
    /// Handles one organization: on-premise lists first, then Exchange Online. Each getter returns
    /// an empty list when the service is missing or the lookup throws, so either half can be a
    /// no-op.
    /// </summary>
    private void AddManagersAsMembersOfEmptyGroups(
        int orgItemId,
        int packageId,
        ResultObject result,
        UserInfo user,
        bool testMode,
        int? defaultManagerAccountId)
    {
        var organization = _organizationController.Value.GetOrganization(orgItemId);
        _taskManager.Write($"Start for Organization Id:'{orgItemId}'. Org Name:'{organization.Name}'.");

        var exchangeEmptyDistributionLists = GetExchangeEmptyDistributionLists(packageId, orgItemId);
        AddManagersAsMembersOfExchangeEmptyGroups(result, user, testMode, organization, exchangeEmptyDistributionLists);

        var exchangeOnlineEmptyDistributionLists = GetExchangeOnlineEmptyDistributionLists(packageId, orgItemId);
        AddManagersAsMembersOfExchangeOnlineEmptyGroups(result, user, testMode, defaultManagerAccountId, organization,
            exchangeOnlineEmptyDistributionLists);
    }

    /// <summary>
    /// For each Exchange Online empty list, first gives unmanaged lists a default manager, then
    /// adds every manager in ManagedBy as a member. A list counts as unmanaged when ManagedBy is
    /// null or empty, or when its first manager is a DiscoverySearchMailbox address. Exceptions
    /// from the member-adding part are not caught here.
    /// </summary>
    private void AddManagersAsMembersOfExchangeOnlineEmptyGroups(
        ResultObject result,
        UserInfo topUser,
        bool testMode,
        int? defaultManagerAccountId,
        ServiceProviderItem organization,
        List<ExchangeOnlineEmptyDistributionListModel> exchangeOnlineEmptyDistributionLists)
    {
        foreach (var distributionList in exchangeOnlineEmptyDistributionLists)
        {
            // For default "All Company" groups like distribution list ManagedBy eq DiscoverySearchMailbox{8F0F0818-DCA3-46F1-9B77-D0DD7246EA61}
            if (distributionList.ManagedBy == null || !distributionList.ManagedBy.Any() ||
                distributionList.ManagedBy[0].PrimaryEmailAddress.StartsWith("DiscoverySearchMailbox",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                // A failure to assign the default manager only produces a warning. ManagedBy then
                // keeps whatever it held before, and the loop below works on that.
                try
                {
                    AddManagerToDistributionList(defaultManagerAccountId, organization, distributionList, result, testMode);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(
                        $"AddManagerToDistributionList failed for org '{organization.Name}', DList '{distributionList.DisplayName}': {ex.Message}");
                }
            }

            // ManagedBy is read again here because AddManagerToDistributionList may have just
            // replaced it with the default manager.
            if (distributionList.ManagedBy != null)
            {
                foreach (var manager in distributionList.ManagedBy)
                {
                    // In test mode the member add, the flag and the notification are skipped. The
                    // info message below is still written, worded as if the add had happened.
                    if (!testMode)
                    {
                        _exchangeOnlineController.Value.AddDistributionGroupMember(
                            organization.Id,
                            distributionList.PrimarySMTPAddress,
                            manager.PrimaryEmailAddress);
                        // Set only on a real add. It feeds the "Manager Added As Member" report
                        // column.
                        distributionList.ManagerAddedAsMember = true;

                        // SendNotificationToManager rethrows. A failed notification therefore
                        // leaves this method and skips the remaining managers and lists of this
                        // organization, after the member add has already been made.
                        SendNotificationToManager(topUser, manager.PrimaryEmailAddress, distributionList.DisplayName,
                            manager.DisplayName, organization.Name);

                    }

                    var infoMessage = $"manager '{manager.PrimaryEmailAddress}' " +
                                      $"was added to ExchangeOnline distribution list '{distributionList.DisplayName}' as member. " +
                                      $"Ogr: '{organization.Name}'";
                    // result is null when called from GetReportData, so the messages then go only
                    // to the task log.
                    result?.InfoMessages.Add(infoMessage);
                    _taskManager.Write(infoMessage);
                }
            }
        }
    }

    /// <summary>
    /// Picks a default manager for an Exchange Online list. An explicit account id is looked up in
    /// the organization. Without one, the organization's package owner is looked up by email as an
    /// Exchange account name. That account's address must then resolve to an Exchange Online
    /// mailbox. If the account is not found, a "has no manager" message is logged. If the account
    /// is found but the mailbox is not, nothing is changed or logged.
    /// </summary>
    private void AddManagerToDistributionList(int? defaultManagerAccountId,
        ServiceProviderItem organization,
        ExchangeOnlineEmptyDistributionListModel distributionList,
        ResultObject result,
        bool testMode)
    {
        ExchangeAccount defaultAccount = null;
        if (defaultManagerAccountId.HasValue)
        {
            defaultAccount = _exchangeServerController.Value.GetAccount(organization.Id, defaultManagerAccountId.Value, false);
        }
        else
        {
            var package = _packageController.Value.GetPackage(organization.PackageId);
            var admin = _userController.Value.GetUser(package.UserId);
            defaultAccount = _exchangeServerController.Value.GetAccountByAccountName(admin.Email);
        }

        if (defaultAccount != null)
        {
            var distributionListManager = _exchangeOnlineController.Value.GetExchangeOnlineMailbox(
                        organization.Id,
                        defaultAccount.PrimaryEmailAddress);

            if (distributionListManager != null)
            {
                if (!testMode)
                {
                    _exchangeOnlineController.Value.SetDistributionGroupManagers(
                        organization.Id,
                        distributionList.PrimarySMTPAddress,
                        [distributionListManager]);
                }

                // Replaced in memory even in test mode, so the caller's member loop and the report
                // show the default manager as the list's manager.
                distributionList.ManagedBy = [distributionListManager];
                var infoMessage = $"ExchangeOnline distribution list '{distributionList.DisplayName}'. " +
                                  $"Ogr: '{organization.Name}'. " +
                                  $"Manager '{defaultAccount.PrimaryEmailAddress}' was added.";
                result?.InfoMessages.Add(infoMessage);
                _taskManager.Write(infoMessage);
            }
        }
        else
        {
            var infoMessage = $"ExchangeOnline distribution list '{distributionList.DisplayName}' has no manager. " +
                              $"Ogr: '{organization.Name}'";
            result?.InfoMessages.Add(infoMessage);
            _taskManager.Write(infoMessage);
        }
    }

    /// <summary>
    /// On-premise counterpart of the Exchange Online member loop. Only lists that already have
    /// managers are touched, and no default manager is assigned here. The list is identified by
    /// DisplayName and each manager by AccountId.
    /// </summary>
    private void AddManagersAsMembersOfExchangeEmptyGroups(
        ResultObject result,
        UserInfo user,
        bool testMode,
        ServiceProviderItem organization,
        List<ExchangeEmptyDistributionListModel> exchangeEmptyDistributionLists)
    {
        foreach (var distributionList in exchangeEmptyDistributionLists.Where(d => d.ManagedBy != null && d.ManagedBy.Count != 0))
        {
            foreach (var manager in distributionList.ManagedBy)
            {
                // Test mode skips the add, the flag and the notification, but the info message is
                // still written.
                if (!testMode)
                {
                    _exchangeServerController.Value.AddDistributionListMember(
                        organization.Id,
                        distributionList.DisplayName,
                        manager.AccountId);
                    distributionList.ManagerAddedAsMember = true;
                    // A rethrown notification failure ends the loop for the whole organization.
                    // GetReportData catches it in its own try and logs it as a warning.
                    SendNotificationToManager(user, manager.PrimaryEmailAddress, distributionList.DisplayName,
                        manager.DisplayName, organization.Name);
                }

                var infoMessage = $"manager '{manager.PrimaryEmailAddress}' " +
                                  $"was added to Exchange distribution list '{distributionList.DisplayName}', " +
                                  $"Ogr: '{organization.Name}'";
                result?.InfoMessages.Add(infoMessage);
                _taskManager.Write(infoMessage);
            }
        }
    }

    /// <summary>
    /// Sends the "AddManagerAsMemberOfEmptyGroupLetter" template to the manager's address, without
    /// attachments. The template values come from the letter model. Any failure is logged and
    /// rethrown, so the calling loops stop at that point.
    /// </summary>
    private void SendNotificationToManager(
        UserInfo user, 
        string emailToNotify,
        string groupName,
        string manager,
        string organizationName)
    {
        try
        {
            // get template settings
            var templateHashtable = new AddManagerAsMemberOfEmptyGroupLetter
            {
                User = user,
                OrganizationName = organizationName,
                GroupName = groupName,
                Manager = manager
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // send notification
            _mailHelper.Value.SendMessageWithAttachedReport(
                user,
                "AddManagerAsMemberOfEmptyGroupLetter",
                emailToNotify,
                null,
                templateHashtable);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on SendNotificationToManager.");
            throw;
        }
    }

    /// <summary>
    /// Reads the weekday for customer letters from the owner's exchange policy. Enum.TryParse
    /// accepts day names such as "Friday" (giving 5) and also numeric strings. A null or unparsable
    /// value, or any exception while reading, falls back to the default constant; an exception is
    /// also logged as a warning.
    /// </summary>
    private int GetPolicySettingSendEmptyDistributionListsNotificationToCustomerAtDayOfWeek(UserInfo admin)
    {
        try
        {
                var settings = _userController.Value.GetUserSettings(admin.UserId, UserSettings.EXCHANGE_POLICY);
                var dayOfWeekString = settings[
                UserSettings.EXCHANGE_POLICY_SEND_EMPTY_DISTRIBUTION_LIST_NOTIFICATION_TO_CUSTOMER_AT_DAY_OF_WEEK_KEY];

            if (dayOfWeekString != null && Enum.TryParse(dayOfWeekString, out DayOfWeek parsedDayOfWeek))
            {
                return (int)parsedDayOfWeek;
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(
                $"Error on GetPolicySettingSendEmptyDistributionListsNotificationToCustomerAtDayOfWeek for admin:{admin.UserId}. Default value will be used. Exception:'{ex.Message}'");
        }

        return UserSettings.ExchangePolicy_SendEmptyDistributionListsNotificationToCustomerAtDayOfWeek_DefaultValue;
    }

    /// <summary>
    /// Same lookup as the customer weekday, but for the group-manager weekday key and default
    /// constant.
    /// </summary>
    private int GetPolicySettingSendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeek(UserInfo admin)
    {
        try
        {
                var settings = _userController.Value.GetUserSettings(admin.UserId, UserSettings.EXCHANGE_POLICY);
                var dayOfWeekString = settings[
                UserSettings.EXCHANGE_POLICY_SEND_EMPTY_DISTRIBUTION_LIST_NOTIFICATION_TO_GROUP_MANAGER_AT_DAY_OF_WEEK_KEY];

            if (dayOfWeekString != null && Enum.TryParse(dayOfWeekString, out DayOfWeek parsedDayOfWeek))
            {
                return (int)parsedDayOfWeek;
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(
                $"Error on GetPolicySettingSendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeek for admin:{admin.UserId}. Default value will be used. Exception:'{ex.Message}'");
        }

        return UserSettings.ExchangePolicy_SendEmptyDistributionListsNotificationToGroupMaangerAtDayOfWeek_DefaultValue;
    }

    /// <summary>
    /// Builds one entry per organization under parentPackageId. Each entry holds the package owner,
    /// the delivery settings and both empty-list collections. The two policy weekdays are read once
    /// and serve as defaults for every organization. An organization whose processing throws is
    /// logged and left out of the result. Cancellation is rethrown and ends the whole gathering.
    /// </summary>
    private List<EmptyDistributionListsReportData> GetReportData(
        UserInfo user,
        int parentPackageId, 
        int singleOrgItemId,
        bool assignManagerAsMember)
    {
        var reportData = new List<EmptyDistributionListsReportData>();

        var sendEmptyDistributionListsNotificationToCustomerAtDayOfWeekPolicySetting =
            GetPolicySettingSendEmptyDistributionListsNotificationToCustomerAtDayOfWeek(user);
        var sendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeekPolicySetting =
            GetPolicySettingSendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeek(user);

        var organizations = _organizationController.Value.GetOrganizations(parentPackageId, true);
        _taskManager.Write($"Organizations Count: {organizations.Count}.");

        foreach (var org in organizations)
        {
            _taskManager.InterruptionPoint();

            // Zero or a negative id means all organizations. For example, 42 keeps only the
            // organization with Id 42. The interruption check above still runs for the skipped
            // ones.
            if (singleOrgItemId > 0 && org.Id != singleOrgItemId)
                continue;
                
            _taskManager.Write($"Start for Organization Id:'{org.Id}'. Org Name:'{org.Name}'.");

            try
            {
                var packageOwner = _packageController.Value.GetPackageOwner(org.PackageId);

                // These defaults stay in effect when an organization has no general settings or
                // reading them throws.
                var sendReportToCustomer = false;
                var sendReportToCustomerEmail = string.Empty;
                var sendReportToCustomerAtDayOfWeek = sendEmptyDistributionListsNotificationToCustomerAtDayOfWeekPolicySetting;
                var sendReportToGroupManager = false;
                var sendReportToGroupManagerAtDayOfWeek = sendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeekPolicySetting;

                var ogrGeneralSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);

                try
                {
                    if (ogrGeneralSettings != null)
                    {
                        // A customer letter needs both the enabled flag and a non-blank address.
                        // An address alone is kept but does not enable sending.
                        sendReportToCustomer = ogrGeneralSettings.NotifyAboutEmptyDistributionListsEnabled &&
                                               !string.IsNullOrWhiteSpace(ogrGeneralSettings
                                                   .NotifyAboutEmptyDistributionListsEmailAddressToNotify);
                        sendReportToCustomerEmail =
                            ogrGeneralSettings.NotifyAboutEmptyDistributionListsEmailAddressToNotify;
                        // A weekday set on the organization overrides the policy. For example,
                        // organization null and policy 1 give 1 (Monday); organization 5 gives 5
                        // whatever the policy says.
                        sendReportToCustomerAtDayOfWeek = ogrGeneralSettings.NotifyAboutEmptyDistributionListsAtDayOfWeek ??
                                                          sendEmptyDistributionListsNotificationToCustomerAtDayOfWeekPolicySetting;
                        sendReportToGroupManager = ogrGeneralSettings.SendEmptyDistributionListsNotificationToGroupManager;
                        sendReportToGroupManagerAtDayOfWeek =
                            ogrGeneralSettings.SendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeek ??
                            sendEmptyDistributionListsNotificationToGroupManagerAtDayOfWeekPolicySetting;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on getting organization general settings for organization id:'{org.Id}'.");
                }

                var exchangeEmptyDistributionLists = GetExchangeEmptyDistributionLists(org.PackageId, org.Id);
                var exchangeOnlineEmptyDistributionLists =
                    GetExchangeOnlineEmptyDistributionLists(org.PackageId, org.Id);

                // Here the member adding always runs for real (no test mode) and without a result
                // object. It applies to every processed organization, with no check of the
                // per-organization or policy AddManagerAsMember setting.
                if (assignManagerAsMember)
                {
                    try
                    {
                        // The on-premise step is wrapped so that its failure only warns. The
                        // Exchange Online step below is not wrapped here, so an exception from it
                        // reaches the per-organization catch, and this organization is left out of
                        // the report data.
                        AddManagersAsMembersOfExchangeEmptyGroups(null, user, false, org, exchangeEmptyDistributionLists);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(
                            $"AddManagersAsMembersOfExchangeEmptyGroups failed for org '{org.Name}': {ex.Message}");
                    }

                    var defaultManagerAccountId = ogrGeneralSettings?.DefaultDistributionListManagerAccountId;

                    AddManagersAsMembersOfExchangeOnlineEmptyGroups(null, user, false, defaultManagerAccountId, org,
                        exchangeOnlineEmptyDistributionLists);
                }

                _taskManager.Write($"{exchangeOnlineEmptyDistributionLists.Count} Exchange Online empty distribution lists found.");

                reportData.Add(new EmptyDistributionListsReportData
                {
                    PackageOwner = packageOwner,
                    Organization = org,
                    SendReportToCustomer = sendReportToCustomer,
                    SendReportToCustomerEmail = sendReportToCustomerEmail,
                    SendReportToCustomerAtDayOfWeek = sendReportToCustomerAtDayOfWeek,
                    SendReportToGroupManager = sendReportToGroupManager,
                    SendReportToGroupManagerAtDayOfWeek = sendReportToGroupManagerAtDayOfWeek,
                    ExchangeEmptyDistributionLists = exchangeEmptyDistributionLists,
                    ExchangeOnlineEmptyDistributionLists = exchangeOnlineEmptyDistributionLists
                });
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that a cancelled task stops the run instead of being logged as one
                // organization's error.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex,
                    $"Error on get empty distribution lists for organization id: {org.Id}. Exception:{ex.Message}.");
            }
        }

        return reportData;
    }

    /// <summary>
    /// Returns the on-premise empty lists for one organization. The result is an empty list when
    /// the package has no Exchange service or when the lookup throws; the exception is logged.
    /// </summary>
    private List<ExchangeEmptyDistributionListModel> GetExchangeEmptyDistributionLists(int packageId, int orgId)
    {
        var result = new List<ExchangeEmptyDistributionListModel>();

        try
        {
            var exchangeServiceExist = _exchangeServerController.Value.CheckIfExchangeServiceExist(packageId);

            if (!exchangeServiceExist)
            {
                _taskManager.Write($"Exchange service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return result;
            }

            result = _exchangeServerController.Value.GetEmptyDistributionLists(orgId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex,
                $"Error on get exchange empty distribution lists for organization id: '{orgId}'.");
        }

        return result;
    }

    /// <summary>
    /// Three gates are checked in order: the package must have a MOS service id above zero, the
    /// organization must have O365 settings, and Exchange Online must exist for the package. The
    /// first gate that fails logs a line and returns an empty list. Exceptions are logged and also
    /// give an empty list.
    /// </summary>
    private List<ExchangeOnlineEmptyDistributionListModel> GetExchangeOnlineEmptyDistributionLists(int packageId, int orgId)
    {
        var result = new List<ExchangeOnlineEmptyDistributionListModel>();

        try
        {
            var mosServiceId = _exchangeOnlineController.Value.GetMosServiceId(packageId);

            if (mosServiceId <= 0)
            {
                _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return result;
            }

            var o365SettingsSetUp = _organizationController.Value.IsO365SettingsSetUp(orgId);

            if (!o365SettingsSetUp)
            {
                _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgId}'.");
                return result;
            }

            var exchangeOnlineExist = _exchangeOnlineController.Value.IsExchangeOnlineExists(packageId);

            if (!exchangeOnlineExist)
            {
                _taskManager.Write($"Exchange Online doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
                return result;
            }

            result = _exchangeOnlineController.Value.GetEmptyDistributionLists(orgId);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex,
                $"Error on get exchange online empty distribution lists for organization id: '{orgId}'.");
        }

        return result;
    }

    /// <summary>
    /// Sends one combined report covering all gathered organizations to emailToNotify. Nothing is
    /// sent when the address is blank or the owner's "EmptyDistributionListsLetter" template is
    /// disabled. The upload happens only for a non-empty report, but the letter is still sent.
    /// Exceptions are logged and not rethrown.
    /// </summary>
    private async Task GenerateReportAndSendLetterForAdminAsync(UserInfo user, string emailToNotify,
        List<EmptyDistributionListsReportData> reportData)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(emailToNotify))
            {
                _taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
                return;
            }

            var templateInfo = _userController.Value.GetMailTemplate(user.UserId, "EmptyDistributionListsLetter");
            if (!templateInfo.Enable)
            {
                _taskManager.WriteWarning("Mail template for admin level disabled. Letters will not be sended.");
                return;
            }

            // The admin layout adds customer and organization columns in front of the list
            // columns.
            var report = GenerateReport(reportData, true);
            if (report is { Length: > 0 })
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, user.UserId, report,
                    "empty-distribution-lists", "empty-distribution-lists-admin");

            var statementModel = new EmptyDistributionListsLetter
            {
                User = user,
                OrganizationName = string.Empty,
                NumberOfEmptyDistributionLists =
                    reportData?.Sum(x =>
                        (x.ExchangeEmptyDistributionLists?.Count ?? 0) +
                        (x.ExchangeOnlineEmptyDistributionLists?.Count ?? 0)) ?? 0
            };

            var templateHashtable = statementModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            var reportAttachments = new List<global::System.Net.Mail.Attachment>();
            _mailHelper.Value.AddExcelAttachment(reportAttachments, ReportName, report);

            _mailHelper.Value.SendMessageWithAttachedReport(
                user,
                "EmptyDistributionListsLetter",
                emailToNotify,
                reportAttachments,
                templateHashtable);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForAdmin.");
        }
    }

    /// <summary>
    /// Sends each organization's own report to that organization's customer address. The template
    /// is looked up for the package owner, falling back to the run's user. A failure for one
    /// organization is logged, and the loop moves on to the next.
    /// </summary>
    private async Task GenerateReportAndSendLetterForCustomersAsync(
        ScheduleType scheduleType,
        int currentDayOfWeek,
        UserInfo user,
        List<EmptyDistributionListsReportData> reportData)
    {
        try
        {
            // --> Customers reports and letters
            if (reportData is not { Count: > 0 })
                return;

            foreach (var r in reportData)
            {
                try
                {
                    if (!r.SendReportToCustomer) continue;

                    var templateInfo = _userController.Value.GetMailTemplate(r.PackageOwner?.UserId ?? user.UserId,
                        "EmptyDistributionListsLetterCustomerLevel");

                    if (!templateInfo.Enable)
                    {
                        _taskManager.WriteWarning(
                            $"Mail template for customer level disabled. Letters will not be sended. Org Id:'{r.Organization.Id}'.");
                        continue;
                    }

                    // Only BiWeekly runs are limited to the configured weekday; other schedule
                    // types send on every run. For example, with a setting of 1 (Monday), a
                    // BiWeekly run on Wednesday (3) skips this organization.
                    if (scheduleType == ScheduleType.BiWeekly &&
                        r.SendReportToCustomerAtDayOfWeek != currentDayOfWeek)
                        continue;

                    // get report
                    var report = GenerateReport([r], false);

                    // Resolved once and used both for the upload path and for the letter's
                    // organization name.
                    var orgDisplayName = r.Organization != null ? 
                        _organizationController.Value.GetOrganizationDisplayNameForReports(r.Organization.Id) : string.Empty;

                    if (report != null && report.Length > 0)
                    {
                        // With an organization, the upload overload that takes its id and display
                        // name is used; otherwise only the generic folder and name are passed.
                        if (r.Organization != null)
                            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, r.PackageOwner?.UserId ?? user.UserId, report,
                                "empty-distribution-lists", r.Organization.Id, orgDisplayName,
                                "empty-distribution-lists-customer");
                        else
                            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, r.PackageOwner?.UserId ?? user.UserId, report,
                                "empty-distribution-lists", "empty-distribution-lists-customer");
                    }

                    // get template settings
                    var templateHashtable = new EmptyDistributionListsLetter
                    {
                        User = r.PackageOwner,
                        OrganizationName = orgDisplayName,
                        NumberOfEmptyDistributionLists =
                            (r.ExchangeEmptyDistributionLists?.Count ?? 0) +
                            (r.ExchangeOnlineEmptyDistributionLists?.Count ?? 0)
                    }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    var reportAttachments = new List<global::System.Net.Mail.Attachment>();
                    _mailHelper.Value.AddExcelAttachment(reportAttachments, ReportName, report);

                    // send letter
                    _mailHelper.Value.SendMessageWithAttachedReport(
                        r.PackageOwner ?? user,
                        "EmptyDistributionListsLetterCustomerLevel",
                        r.SendReportToCustomerEmail,
                        reportAttachments,
                        templateHashtable);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Error on GenerateReportAndSendLetterForCustomers. Org Id:'{r.Organization.Id}'.");
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForCustomers.");
        }
    }

    /// <summary>
    /// For each organization with group-manager letters enabled, sends every distinct manager a
    /// report limited to the lists that manager manages. The template check and the BiWeekly
    /// weekday check work as in the customer pass. Errors are caught per manager, per organization
    /// and overall, so one failure skips only that scope.
    /// </summary>
    private async Task GenerateReportAndSendLetterForGroupManagersAsync(
        ScheduleType scheduleType,
        int currentDayOfWeek,
        UserInfo user,
        List<EmptyDistributionListsReportData> reportData)
    {
        try
        {
            if (reportData == null || reportData.Count == 0)
                return;

            foreach (var r in reportData)
            {
                try
                {
                    if (!r.SendReportToGroupManager) continue;

                    var templateInfo = _userController.Value.GetMailTemplate(r.PackageOwner?.UserId ?? user.UserId,
                        "EmptyDistributionListsLetterGroupManagerLevel");

                    if (!templateInfo.Enable)
                    {
                        _taskManager.WriteWarning(
                            $"Mail template for group manager level disabled. Letters will not be sent. Org Id:'{r.Organization.Id}'.");
                        continue;
                    }

                    if (scheduleType == ScheduleType.BiWeekly && r.SendReportToGroupManagerAtDayOfWeek != currentDayOfWeek)
                        continue;

                    var managers = GetUniqueManagers(r);
                    if (managers == null || !managers.Any())
                        continue;

                    var orgDisplayName = r.Organization != null ?
                        _organizationController.Value.GetOrganizationDisplayNameForReports(r.Organization.Id) : string.Empty;

                    // Incremented before the blank-address skip, so upload names follow the
                    // manager's position in the unique list. For example, for managers [a, blank,
                    // c], c is uploaded with suffix -3.
                    var managerIdx = 0;
                    foreach (var manager in managers)
                    {
                        try
                        {
                            managerIdx++;

                            if (string.IsNullOrWhiteSpace(manager.PrimaryEmailAddress))
                                continue;

                            var reportDataForGroupManager = GetReportDataForGroupManager(manager, r);

                            // get report
                            var report = GenerateReport([reportDataForGroupManager], false);

                            if (report != null && report.Length > 0)
                            {
                                if (r.Organization != null)
                                    await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, r.PackageOwner?.UserId ?? user.UserId, report,
                                        "empty-distribution-lists", r.Organization.Id, orgDisplayName,
                                        $"empty-distribution-lists-group-manager-{managerIdx}");
                                else
                                    await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, r.PackageOwner?.UserId ?? user.UserId, report,
                                        "empty-distribution-lists",
                                        $"empty-distribution-lists-group-manager-{managerIdx}");
                            }

                            // get template settings
                            var templateHashtable = new EmptyDistributionListsLetter
                            {
                                User = reportDataForGroupManager.PackageOwner,
                                OrganizationName = orgDisplayName,
                                NumberOfEmptyDistributionLists =
                                    (reportDataForGroupManager.ExchangeEmptyDistributionLists?.Count ?? 0) +
                                    (reportDataForGroupManager.ExchangeOnlineEmptyDistributionLists?.Count ?? 0)
                            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                            var reportAttachments = new List<global::System.Net.Mail.Attachment>();
                            _mailHelper.Value.AddExcelAttachment(reportAttachments, ReportName, report);

                            // send letter
                            _mailHelper.Value.SendMessageWithAttachedReport(
                                r.PackageOwner ?? user,
                                "EmptyDistributionListsLetterGroupManagerLevel",
                                manager.PrimaryEmailAddress,
                                reportAttachments,
                                templateHashtable);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex,
                                $"Error on generate report for manager:'{manager.PrimaryEmailAddress}'. Org Id:'{r.Organization.Id}'.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Error on generate report for managers. Org Id:'{r.Organization.Id}'.");
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForGroupManagers.");
        }
    }

    private List<EmptyDistributionListsReportGroupManager> GetUniqueManagers(EmptyDistributionListsReportData reportData)
    {
        var exchangeManagers = new List<EmptyDistributionListsReportGroupManager>();

        if (reportData.ExchangeEmptyDistributionLists != null &&
            reportData.ExchangeEmptyDistributionLists.Any())
        {
            var managers =
                reportData.ExchangeEmptyDistributionLists.SelectMany(x =>
                    x.ManagedBy ?? new List<ExchangeAccount>());
            exchangeManagers.AddRange(managers.Select(x => new EmptyDistributionListsReportGroupManager
            {
                PrimaryEmailAddress = x.PrimaryEmailAddress,
                DisplayName = x.DisplayName
            }));
        }

        if (reportData.ExchangeOnlineEmptyDistributionLists != null &&
            reportData.ExchangeOnlineEmptyDistributionLists.Any())
        {
            var managers =
                reportData.ExchangeOnlineEmptyDistributionLists.SelectMany(x =>
                    x.ManagedBy ?? new List<ExchangeOnlineAccount>());
            exchangeManagers.AddRange(managers.Select(x => new EmptyDistributionListsReportGroupManager
            {
                PrimaryEmailAddress = x.PrimaryEmailAddress,
                DisplayName = x.DisplayName
            }));
        }

        return exchangeManagers
            .GroupBy(x => x.PrimaryEmailAddress, StringComparer.InvariantCultureIgnoreCase)
            .Select(group => group.First())
            .ToList();
    }

    /// <summary>
    /// Builds a copy of the organization's entry that keeps only the lists whose ManagedBy contains
    /// this manager's address. Addresses are compared after trimming, with the default ordinal,
    /// case-sensitive string.Equals.
    /// </summary>
    private EmptyDistributionListsReportData GetReportDataForGroupManager(
        EmptyDistributionListsReportGroupManager manager, EmptyDistributionListsReportData reportData)
    {
        var exchangeEmptyDistributionListsManagedByThisManager = new List<ExchangeEmptyDistributionListModel>();
        if (reportData.ExchangeEmptyDistributionLists != null &&
            reportData.ExchangeEmptyDistributionLists.Any())
        {
            exchangeEmptyDistributionListsManagedByThisManager = reportData.ExchangeEmptyDistributionLists
                .Where(x => x.ManagedBy != null &&
                            x.ManagedBy.Any(m =>
                                string.Equals(m.PrimaryEmailAddress?.Trim(), manager.PrimaryEmailAddress?.Trim())))
                .ToList();
        }

        var exchangeOnlineEmptyDistributionListsManagedByThisManager = new List<ExchangeOnlineEmptyDistributionListModel>();
        if (reportData.ExchangeOnlineEmptyDistributionLists != null &&
            reportData.ExchangeOnlineEmptyDistributionLists.Any())
        {
            exchangeOnlineEmptyDistributionListsManagedByThisManager =
                reportData.ExchangeOnlineEmptyDistributionLists
                    .Where(x => x.ManagedBy != null &&
                                x.ManagedBy.Any(m =>
                                    string.Equals(m.PrimaryEmailAddress?.Trim(), manager.PrimaryEmailAddress?.Trim())))
                    .ToList();
        }

        // Every other field is copied unchanged, so the manager's report and letter show the same
        // organization and owner as the full entry.
        return new EmptyDistributionListsReportData
        {
            Organization = reportData.Organization,
            PackageOwner = reportData.PackageOwner,
            SendReportToCustomer = reportData.SendReportToCustomer,
            SendReportToCustomerEmail = reportData.SendReportToCustomerEmail,
            SendReportToCustomerAtDayOfWeek = reportData.SendReportToCustomerAtDayOfWeek,
            SendReportToGroupManager = reportData.SendReportToGroupManager,
            SendReportToGroupManagerAtDayOfWeek = reportData.SendReportToGroupManagerAtDayOfWeek,
            ExchangeEmptyDistributionLists = exchangeEmptyDistributionListsManagedByThisManager,
            ExchangeOnlineEmptyDistributionLists = exchangeOnlineEmptyDistributionListsManagedByThisManager
        };
    }

    /// <summary>
    /// Turns entries into an xlsx byte array. Rows are flattened and then sorted by customer
    /// username, organization name and list display name. The header row yields the column widths,
    /// and each data row yields its own column lengths, which are then merged into those widths.
    /// The admin layout has three extra leading columns, which shifts every list column index by
    /// three.
    /// </summary>
    private byte[] GenerateReport(List<EmptyDistributionListsReportData> reportData, bool isAdminReport)
    {
        var data = PrepareReportExcelData(reportData)
            .OrderBy(c => c.CustomerUsername)
            .ThenBy(c => c.OrganizationName)
            .ThenBy(c => c.DisplayName)
            .ToList();

        // General
        var graphics = _exchangeServerController.Value.GetSimpleGraphics();
        var boldFont = _exchangeServerController.Value.GetSimpleFont();

        var infoColumns = new List<string>();
        if (isAdminReport)
        {
            infoColumns = ["Customer", "Customer Name", "Organization Name"];
        }

        var tableColumns = new List<string> { "Display Name", "Primary SMTP Address", "Managers", "Authorized Senders", "External Senders Blocked", "Exchange Name", "Manager Added As Member" };

        // Row 1 is the header. Each data row takes the next index through post-increment, so data
        // starts at row 2.
        uint rowIndex = 1;

        // Header row
        var headerRow = _exchangeServerController.Value.SingleRow(graphics, boldFont, out var columnWidths, rowIndex++,
           [.. infoColumns.Concat(tableColumns)]);

        // Table
        var dataRows = new List<Row>();

        foreach (var c in data)
        {
            // 1-st Info Column (org)
            var infoColumnsRow = new List<string>();
            if (isAdminReport)
            {
                infoColumnsRow = [c.CustomerUsername, c.CustomerName, c.OrganizationName];
            }

            var tableColumnsRow = new List < string> { c.DisplayName, c.PrimarySMTPAddress, c.Managers, c.AuthorizedSenders, c.ExternalSendersBlocked, c.ExchangeName, c.ManagerAddedAsMember};

            // All row data in a single row
            var dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, boldFont,
                out var columnsLength,
                rowIndex++, [.. infoColumnsRow.Concat(tableColumnsRow)]);

            // Merge cells
            if (isAdminReport)
            {
                // In the admin layout, indexes 3 and 4 are Display Name and Primary SMTP Address,
                // and 5 is Managers. Without info columns the same columns are at 0, 1 and 2. The
                // Managers entry is overwritten with the sum of the two preceding header widths.
                columnsLength[5] = columnWidths[3] + columnWidths[4]; // DisplayName, PrimarySMTPAddress
            }
            else
            {
                columnsLength[2] = columnWidths[0] + columnWidths[1]; // DisplayName, PrimarySMTPAddress
            }

            _exchangeServerController.Value.MergeColumnInfo(columnWidths, columnsLength);

            // Add row
            dataRows.Add(dataRow);
        }

        return _exchangeServerController.Value.GenerateExcelReportGeneral("Empty Distribution Lists", headerRow, [.. dataRows],
            columnWidths);
    }

    /// <summary>
    /// Flattens every entry into spreadsheet rows; a null or empty input gives an empty list.
    /// </summary>
    private List<EmptyDistributionListsReportDataExcel> PrepareReportExcelData(
        ICollection<EmptyDistributionListsReportData> reportData)
    {
        var result = new List<EmptyDistributionListsReportDataExcel>();

        if (reportData == null || reportData.Count == 0)
            return result;

        // get data from customers
        foreach (var r in reportData)
            PrepareReportExcelData(r, result);

        return result;
    }

    /// <summary>
    /// Adds one row per on-premise list and then one per online list. The customer name joins first
    /// and last name with a space, with null parts as empty, so "Ann" and null give "Ann ". If an
    /// entry throws, the error is logged, and rows already added for it stay in the result.
    /// </summary>
    private void PrepareReportExcelData(
        EmptyDistributionListsReportData r,
        ICollection<EmptyDistributionListsReportDataExcel> result)
    {
        try
        {
            var usernameCustomer = r.PackageOwner.UserName;
            var nameCustomer = (r.PackageOwner.FirstName ?? String.Empty) + " " + (r.PackageOwner.LastName ?? String.Empty);
            var nameOrganization = r.Organization.Name;

            foreach (var u in r.ExchangeEmptyDistributionLists)
            {
                PrepareReportExcelDataForExchange(result, usernameCustomer, nameCustomer, nameOrganization, u);
            }

            foreach (var u in r.ExchangeOnlineEmptyDistributionLists)
            {
                PrepareReportExcelDataForExchangeOnline(result, usernameCustomer, nameCustomer, nameOrganization, u);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error on PrepareReportExcelData for org id: '{r.Organization.Id}'.");
        }
    }

    /// <summary>
    /// Online row. Both sender columns come from RequireSenderAuthenticationEnabled, one as
    /// descriptive text and one as Yes/No.
    /// </summary>
    private static void PrepareReportExcelDataForExchangeOnline(ICollection<EmptyDistributionListsReportDataExcel> result,
        string customerUsername, string customerName, string organizationName, ExchangeOnlineEmptyDistributionListModel u)
    {
        result.Add(new EmptyDistributionListsReportDataExcel
        {
            CustomerUsername = customerUsername,
            CustomerName = customerName,
            OrganizationName = organizationName,
            DisplayName = u.DisplayName ?? string.Empty,
            PrimarySMTPAddress = u.PrimarySMTPAddress ?? string.Empty,
            Managers = FormatManagedByForExcel(u.ManagedBy),
            AuthorizedSenders = FormatRequireSenderAuthenticationEnabledForExcel(u.RequireSenderAuthenticationEnabled),
            ExternalSendersBlocked = u.RequireSenderAuthenticationEnabled ? "Yes" : "No",
            ExchangeName = "Exchange Online",
            ManagerAddedAsMember = u.ManagerAddedAsMember ? "Yes" : "No"
        });
    }

    /// <summary>
    /// Same row shape as the online variant, labelled as on-premise Exchange.
    /// </summary>
    private static void PrepareReportExcelDataForExchange(ICollection<EmptyDistributionListsReportDataExcel> result,
        string customerUsername, string customerName, string organizationName, ExchangeEmptyDistributionListModel u)
    {
        result.Add(new EmptyDistributionListsReportDataExcel
        {
            CustomerUsername = customerUsername,
            CustomerName = customerName,
            OrganizationName = organizationName,
            DisplayName = u.DisplayName ?? string.Empty,
            PrimarySMTPAddress = u.PrimarySMTPAddress ?? string.Empty,
            Managers = FormatManagedByForExcel(u.ManagedBy),
            AuthorizedSenders = FormatRequireSenderAuthenticationEnabledForExcel(u.RequireSenderAuthenticationEnabled),
            ExternalSendersBlocked = u.RequireSenderAuthenticationEnabled ? "Yes" : "No",
            ExchangeName = "Exchange On-Premise",
            ManagerAddedAsMember = u.ManagerAddedAsMember ? "Yes" : "No"
        });
    }

    /// <summary>
    /// true means only internal senders are accepted.
    /// </summary>
    private static string FormatRequireSenderAuthenticationEnabledForExcel(bool requireSenderAuthenticationEnabled)
    {
        if (!requireSenderAuthenticationEnabled) return "Senders inside and outside of my organization";
        return "Only senders inside my organization";
    }

    /// <summary>
    /// Joins "DisplayName (address)" pairs with a bare comma. For example, [Ann/ann@x, null
    /// name/b@x] gives "Ann (ann@x), (b@x)". Null or empty input gives an empty string.
    /// </summary>
    private static string FormatManagedByForExcel(IReadOnlyCollection<ExchangeAccount> managedBy)
    {
        if (managedBy == null || managedBy.Count == 0)
            return string.Empty;

        return string.Join(",", managedBy.Select(x => (x?.DisplayName ?? string.Empty) + " (" + x?.PrimaryEmailAddress + ")"));
    }

    /// <summary>
    /// Same formatting for Exchange Online accounts.
    /// </summary>
    private static string FormatManagedByForExcel(IReadOnlyCollection<ExchangeOnlineAccount> managedBy)
    {
        if (managedBy == null || managedBy.Count == 0)
            return string.Empty;

        return string.Join(",", managedBy.Select(x => (x?.DisplayName ?? string.Empty) + " (" + x?.PrimaryEmailAddress + ")"));
    }
}
