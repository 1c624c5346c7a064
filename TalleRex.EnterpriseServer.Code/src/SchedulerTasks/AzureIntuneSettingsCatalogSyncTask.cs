/*
 * Runs as a scheduled job that first syncs the Intune settings catalog for the partner
 * organization named in system settings, then, if the ConnectWise settings verify, opens
 * ConnectWise tickets for outdated settings. The ticket pass walks every package owned by the
 * task's effective user, each Exchange organization in those packages, and each organization whose
 * owner has a ConnectWise company id and whose ticket creation is not disabled. Outdated settings
 * are grouped by setting id, so each id gets one ticket. Every ticket is recorded through one
 * database context shared by the whole run and disposed at its end. Errors are logged where they
 * occur, so one failing organization or ticket does not stop the rest.
 */
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzureIntuneSettingsCatalogSyncTask : SchedulerTask
{
    /// <summary>
    /// Stored as an int in each ticket record; the code here writes only Deleted, whose value is 0.
    /// </summary>
    private enum OutdatedType
    {
        Deleted = 0
    }
    private readonly Defer<ISystemController> _systemController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IWindowsAgentController> _windowsAgentController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IPackageController> _packageController;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
    public AzureIntuneSettingsCatalogSyncTask(
        ITaskManager taskManager,
        Defer<ISystemController> systemController,
        Defer<IOrganizationController> organizationController,
        Defer<ISchedulerController> schedulerController,
        Defer<IWindowsAgentController> windowsAgentController,
        Defer<IUserController> userController,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IPackageController> packageController,
        IDbContextFactory dbContextFactory,
        Defer<IConnectWisePolicy> connectWisePolicy)
    {
        _taskManager = taskManager;
        _systemController = systemController;
        _organizationController = organizationController;
        _windowsAgentController = windowsAgentController;
        _schedulerController = schedulerController;
        _userController = userController;
        _exchangeServerController = exchangeServerController;
        _packageController = packageController;
        _connectWisePolicy = connectWisePolicy;
        _dbContextFactory = dbContextFactory;
    }

    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        // Read before the try so that the finally block can remove a one-time schedule whatever
        // happens in between.
        var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

        try
        {
            // The catalog sync and the ConnectWise ticket pass are independent: a missing partner
            // organization only logs a warning and the ticket pass still runs.
            var partnerOrg = GetPartnerOrganization();

            if (partnerOrg != null)
            {
                await _windowsAgentController.Value.SyncIntuneSettingsCatalog(partnerOrg.Id);
            }
            else
            {
                _taskManager.WriteWarning("Partner organization was not found.");
            }

            // VerifyConnectWiseSettings logs and rethrows its own failures, so a throw lands in
            // the catch below and skips ticket creation; a false result returns quietly.
            var (connectwiseIsSet, connectWisePolicySettings) = VerifyConnectWiseSettings();

            if (!connectwiseIsSet)
            {
                return;
            }

            var connectWiseApiClient = new ConnectWiseApiClient(
                connectWisePolicySettings.ApiUrl,
                connectWisePolicySettings.CompanyId,
                connectWisePolicySettings.PublicKey,
                connectWisePolicySettings.PrivateKey,
                connectWisePolicySettings.ClientId,
                _userController);

            // Failures inside the notification pass are caught and logged there, so they do not
            // reach the catch below.
            await NotifyCustomersOnOutdatedSettings(connectWiseApiClient, connectWisePolicySettings);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            // Runs on success, early return and error alike, so a Once schedule is deleted after a
            // single attempt.
            if (schedule.ScheduleType == ScheduleType.Once)
                _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);

            _taskManager.Write("End AzureIntuneSettingsCatalogSyncTask");
        }
    }

    private async Task NotifyCustomersOnOutdatedSettings(ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        try
        {
            // These outdated settings are global; each organization's subset is picked out later
            // in ProcessOrganization.
            var outdatedSettings = await _windowsAgentController.Value.GetOutdatedSettings();

            if (!outdatedSettings.Any())
            {
                _taskManager.Write("No outdated settings were found.");
                return;
            }

            await ProcessOrganizations(outdatedSettings, connectWiseApiClient, connectWisePolicySettings);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
    }

    private Organization GetPartnerOrganization()
    {
        var partnerOrgSettings = _systemController.Value.GetSystemSettings("PartnerOrgSettings");
        // A missing settings group or a blank id both yield null, which DoWorkAsync treats as
        // partner organization not found.
        var partnerOrgId = partnerOrgSettings?.GetValueOrDefault("PartnerOrgId", string.Empty);

        return string.IsNullOrWhiteSpace(partnerOrgId)
            ? null
            : _organizationController.Value.GetOrganizationById(partnerOrgId);
    }

    private async Task ProcessOrganizations(IntuneSetting[] outdatedSettings, ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        // Packages are those owned by the task's effective user, so only organizations in that
        // user's packages are considered.
        var user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);
        var packages = _packageController.Value.GetMyPackages(user.Id);
        var levels = await _organizationController.Value.GetOrganizationServiceLevels();
        // Keyed by service level Id for lookup per organization; ToDictionary throws if two levels
        // share an Id.
        var organizationServiceLevels = levels.ToDictionary(x => x.Id);
        // One context serves every ticket record in this run and is disposed in the finally block
        // even if a loop throws.
        var dbContext = _dbContextFactory.Create();
        try
        {
            foreach (var package in packages)
            {
                // Checked once per package and again per organization, letting a stopped task end
                // between units of work.
                _taskManager.InterruptionPoint();
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

                foreach (var organization in organizations)
                {
                    var organizationUser = _userController.Value.GetUser(organization.UserId);
                    // Organizations whose owner is not found or has no ConnectWise company id are
                    // skipped without a log entry.
                    if (organizationUser != null && !string.IsNullOrEmpty(organizationUser.ConnectWiseCompanyId))
                        await ProcessOrganization(organization, outdatedSettings, organizationUser.ConnectWiseCompanyId, dbContext, connectWiseApiClient, connectWisePolicySettings, organizationServiceLevels);
                }
            }
        }
        finally
        {
            if (dbContext != null) await dbContext.DisposeAsync();
        }
    }

    private async Task ProcessOrganization(Organization organization, IntuneSetting[] outdatedSettings, string companyId,
        Data.Entity.EnterpriseServerContext dbContext, ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings, IReadOnlyDictionary<int, OrganizationServiceLevel> organizationServiceLevels)
    {
        try
        {
            _taskManager.InterruptionPoint();
            _taskManager.Write($"Processing organization Name: {organization.OrganizationId} Id: {organization.Id}");

            // A disabled organization is skipped before its outdated settings are looked up, so no
            // ticket is created for it.
            if (IsTicketCreationDisabled(organization, organizationServiceLevels))
            {
                return;
            }

            var organizationOutdatedSettings = await _windowsAgentController.Value.GetOrganizationOutdatedSettings(organization, outdatedSettings);
            if (organizationOutdatedSettings.Any())
            {
                _taskManager.Write("Outdated settings (tickets were not created): " + string.Join("; ", organizationOutdatedSettings.Select(s => s.SettingId).ToArray()) + ".");
                await CreateTickets(organizationOutdatedSettings, organization.Id, companyId, dbContext, connectWiseApiClient, connectWisePolicySettings);
            }
        }
        catch (Exception ex)
        {
            // Logged as a warning and swallowed, so the loop in ProcessOrganizations continues
            // with the next organization.
            _taskManager.WriteWarning(ex.ToString());
        }
    }

    private bool IsTicketCreationDisabled(Organization organization, IReadOnlyDictionary<int, OrganizationServiceLevel> organizationServiceLevels)
    {
        var generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(organization.Id);
        var organizationServiceLevelId = generalSettings?.OrganizationServiceLevelId;
        // The service level stays null when the organization has no general settings, no level id,
        // or an id missing from the dictionary; the helper below receives that null.
        OrganizationServiceLevel serviceLevel = organizationServiceLevelId != null && organizationServiceLevels.TryGetValue(organizationServiceLevelId.Value, out var level)
            ? level
            : null;

        var organizationSettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);
        if (!ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForIntuneSettingsDisabled(organizationSettings, serviceLevel))
        {
            return false;
        }

        // The message names the service level only when the helper says the organization follows
        // it; otherwise it points to the organization's own settings.
        _taskManager.Write(ConnectWiseSettingsHelper.FollowsServiceLevel(organizationSettings, serviceLevel)
            ? $"Ticket creation for Intune Catalog Settings is disabled by Organization Service Level '{serviceLevel.Name}'. Org id:'{organization.Id}'."
            : $"Ticket creation for Intune Catalog Settings is disabled in the organization's own settings. Org id:'{organization.Id}'.");
        return true;
    }
    private async Task CreateTickets(OrganizationIntuneSetting[] organizationOutdatedSettings, int orgItemId, string companyId, Data.Entity.EnterpriseServerContext dbContext, ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        // For example, settings A in template T1, A in T2 and B in T3 form two groups, so ticket A
        // lists T1 and T2 and ticket B lists T3.
        var outdatedSettingsBySettingId = organizationOutdatedSettings.GroupBy(s => s.SettingId);
        foreach (var settingIdGroup in outdatedSettingsBySettingId)
        {
            if (settingIdGroup.Any())
            {
                try
                {
                    await CreateTicket(settingIdGroup.Key, settingIdGroup.ToArray(), orgItemId, companyId, dbContext, connectWiseApiClient, connectWisePolicySettings);
                }
                catch (Exception ex)
                {
                    // A failed ticket is logged and the loop moves on, so other setting ids still
                    // get tickets.
                    _taskManager.WriteError(ex);
                }
            }
        }
    }

    private async Task CreateTicket(string settingId, OrganizationIntuneSetting[] settings, int orgItemId, string companyId, Data.Entity.EnterpriseServerContext dbContext, ConnectWiseApiClient connectWiseApiClient, ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        // Board, type and subtype come from the global ConnectWise policy; only the company
        // identifier varies per organization.
        var ticketCreationParameters = new ConnectWiseApiCreateTicketModel
        {
            Summary = $"The ticket was created because Setting with ID: {settingId} is outdated",
            InitialDescription = "The ticket was created because Setting with ID: " + settingId + " is outdated and it is used in the following template(s): " + string.Join(", ", settings.Select(s => s.TemplateName)),
            CompanyIdentifier = companyId,
            BoardName = connectWisePolicySettings.IntuneSettingsBoardName,
            TypeName = connectWisePolicySettings.IntuneSettingsTypeName,
            SubTypeName = connectWisePolicySettings.IntuneSettingsSubTypeName
        };

        // The ticket is created in ConnectWise before anything is written locally; the returned id
        // links the record to it.
        var ticketId = connectWiseApiClient.CreateTicket(ticketCreationParameters);

        await dbContext.ConnectWiseIntuneSetting.AddAsync(new ConnectWiseIntuneSettingEntity
        {
            TicketId = ticketId,
            CreatedDate = DateTime.Now,
            IntuneSettingCatalogId = settings.First().Id,
            ItemId = orgItemId,
            OutdatedType = (int)OutdatedType.Deleted
        });

        // Saved per ticket, so records for tickets already created persist even if a later ticket
        // fails.
        await dbContext.SaveChangesAsync();
    }

    private (bool result, ConnectWisePolicySettingsModel settings) VerifyConnectWiseSettings()
    {
        try
        {
            var connectWisePolicySettings = _connectWisePolicy.Value.GetSettings();
            // Returns the settings alongside the verification result so the caller can build the
            // API client without reading them again.
            return new(_connectWisePolicy.Value.VerifyConnectWiseSettings(connectWisePolicySettings), connectWisePolicySettings);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on verify ConnectWise settings.");
            throw;
        }
    }
}
