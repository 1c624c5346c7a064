/*
 * Builds a per-customer Excel report of the Windows agent device templates each organization uses
 * and how their Intune settings compare with the Windows baseline templates in the database.
 * GetWindowsAgentPolicyReportData loads the baseline templates once. It then walks one
 * organization, or every Exchange organization across all packages of the package owner, and
 * collects one record per template. GenerateReport turns those records into a single sheet. Each
 * column is a list in a dictionary keyed by property name, so each row must add exactly one value
 * to every one of the twenty columns to keep the rows aligned.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using System.Globalization;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.WindowsAgentPolicy;

/// <summary>
/// Collects report data through the injected controllers and lays it out as spreadsheet rows; it
/// inherits from ReportManager, which provides CreateExcelSheetColumn.
/// </summary>
public class WindowsAgentPolicyReportManager(
    IDbContextFactory dbContextFactory,
    Defer<IPackageController> packageController,
    Defer<IExchangeServerController> exchangeServerController,
    Defer<IOrganizationController> organizationController,
    Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
    Defer<IWindowsAgentController> windowsAgentController,
    Defer<IUserController> userController,
    ITaskManager taskManager)
    : ReportManager
{
    /// <summary>
    /// Created contexts are disposed by the caller; this class disposes its context at the end of
    /// GetWindowsAgentPolicyReportData.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory = dbContextFactory;
    /// <summary>
    /// Each controller is reached through .Value only at the point of use, so an unused branch
    /// never touches it.
    /// </summary>
    private readonly Defer<IPackageController> _packageController = packageController;
    private readonly Defer<IExchangeServerController> _exchangeServerController = exchangeServerController;
    private readonly Defer<IOrganizationController> _organizationController = organizationController;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController = microsoftOnlineServicesController;
    private readonly Defer<IWindowsAgentController> _windowsAgentController = windowsAgentController;
    private readonly Defer<IUserController> _userController = userController;
    /// <summary>
    /// Receives progress lines and warnings, including exceptions swallowed during collection.
    /// </summary>
    private readonly ITaskManager _taskManager = taskManager;

    /// <summary>
    /// Takes records from GetWindowsAgentPolicyReportData and returns the generated workbook as a
    /// byte array.
    /// </summary>
    public byte[] GenerateReport(WindowsAgentPolicyReportData[] reportData)
    {
        var generator = new ExcelReportGenerator(GetReportSheets(reportData).ToArray());
        return generator.Generate().ToArray();
    }

    /// <summary>
    /// With no organizationId, packageId only identifies the owning user, whose packages are all
    /// scanned. With an organizationId, only that organization is reported, and packageId is not
    /// used.
    /// </summary>
    public async Task<WindowsAgentPolicyReportData[]> GetWindowsAgentPolicyReportData(int packageId, int userId, string? organizationId)
    {
        var result = new List<WindowsAgentPolicyReportData>();

        // The context lives only for the baseline query below; later data comes from controllers,
        // not from this context.
        await using var db = _dbContextFactory.Create();

        // Keeps only Windows baseline templates that have at least one setting, with their
        // settings and catalog entries eagerly included. The comparison methods read
        // SettingsCatalog.SettingId and would otherwise see no catalog data on these untracked
        // entities.
        var baselinePolicies = db.IntuneDeviceTemplate
            .Where(t => t.BaselinePolicy && t.PlatformType == (int)IntuneSettingsPlatformType.Windows && t.IntuneDeviceTemplateSetting.Any())
            .Include(t => t.IntuneDeviceTemplateSetting)
            .ThenInclude(s => s.SettingsCatalog)
            .AsNoTracking()
            .ToArray();

        // Null and empty both mean "every organization of the package owner".
        if (string.IsNullOrEmpty(organizationId))
        {
            // The package is read only for its UserId; GetMyPackages then widens the scope to all
            // packages of that user, not just packageId.
            var package = _packageController.Value.GetPackage(packageId);
            var myPackages = _packageController.Value.GetMyPackages(package.UserId);

            foreach (var myPackage in myPackages)
            {
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(myPackage.PackageId, true);

                foreach (var organization in organizations)
                {
                    _taskManager.Write($"Processing organization {organization.OrganizationId}, ID: {organization.Id}");
                    // A failure in one organization is logged as a warning and the loop moves on,
                    // so the report can be partial. The single-organization branch below has no
                    // such guard, so its exceptions reach the caller.
                    try
                    {
                        var windowsAgentPolicyOrganization = await GetWindowsAgentPolicyOrganizationData(organization, baselinePolicies);

                        // Null means the organization has no Windows agent settings; it is left
                        // out of the report entirely.
                        if (windowsAgentPolicyOrganization is not null)
                            result.Add(windowsAgentPolicyOrganization);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning(ex.ToString());
                    }
                }
            }
        }
        else
        {
            var organization = _organizationController.Value.GetOrganizationById(organizationId);
            var windowsAgentPolicyOrganization = await GetWindowsAgentPolicyOrganizationData(organization, baselinePolicies);

            if (windowsAgentPolicyOrganization is not null)
                result.Add(windowsAgentPolicyOrganization);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Fills customer, service level and one entry per template for one organization, or returns
    /// null when it has no Windows agent settings. A missing service level becomes an empty string.
    /// The customer is the user name of the organization's owner.
    /// </summary>
    private async Task<WindowsAgentPolicyReportData?> GetWindowsAgentPolicyOrganizationData(Organization organization, IntuneDeviceTemplateEntity[] baselinePolicies)
    {
        var windowsAgentPolicyReportData = new WindowsAgentPolicyReportData
        {
            Organization = organization,
            ServiceLevel = _organizationController.Value.GetOrganizationServiceLevelByOrgId(organization.Id)?.Name ?? string.Empty,
            Customer = _userController.Value.GetUser(organization.UserId).UserName
        };

        _taskManager.Write($"Collection report data for organization: {organization.OrganizationId},  ID: {organization.Id}");

        var templatesData = new List<WindowsAgentPolicyReportTemplateData>();

        // Each returned model is one device template; its Id is used below to read that template's
        // settings.
        var winAgentSettingsDataModels = _windowsAgentController.Value.GetWinAgentSettingsDataList(organization.Id);

        // Returning before any template is read keeps organizations without templates out of the
        // result.
        if (winAgentSettingsDataModels is null || !winAgentSettingsDataModels.Any())
            return null;

        // Templates are awaited one after another, so the output order follows the order the
        // controller returned them in.
        foreach (var template in winAgentSettingsDataModels)
            templatesData.Add(await GetWindowsAgentPolicyReportTemplatesData(template, organization, baselinePolicies));

        windowsAgentPolicyReportData.TemplatesData = templatesData.ToArray();

        return windowsAgentPolicyReportData;
    }

    /// <summary>
    /// Reads the template's settings dictionary and maps each relevant key to a report field.
    /// Missing boolean values default to false. Device ownership is the enum name of the stored
    /// number, or "Unknown" when no number is stored. A number with no matching enum member prints
    /// as its digits. Complex values are deserialized with Get&lt;T&gt;; a null result leaves the
    /// field unchanged.
    /// </summary>
    private async Task<WindowsAgentPolicyReportTemplateData> GetWindowsAgentPolicyReportTemplatesData(
        WinAgentSettingsDataModel template, Organization organization, IntuneDeviceTemplateEntity[] baselinePolicies)
    {
        var settings = _windowsAgentController.Value.GetWinAgentSettings(template.Id);
        var windowsAgentPolicyReportTemplateData = new WindowsAgentPolicyReportTemplateData
        {
            AutoEnrollDeviceInIntune = settings[WinAgentSettingsKey.IntuneAutoEnrollDevice].BoolValue ?? false,
            IntuneCreateDeviceGroup = settings[WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue ?? false,
            IntuneDeviceOwnership = settings[WinAgentSettingsKey.IntuneDeviceOwnership].IntValue is { } deviceOwnership
                ? ((DeviceOwnerTypeEnum)deviceOwnership).ToString()
                : DeviceOwnerTypeEnum.Unknown.ToString(),
            LocalAdminEnabled = settings[WinAgentSettingsKey.DeviceLocalAdminEnabled].BoolValue ?? false,
            MicrosoftDefenderEnabled = settings[WinAgentSettingsKey.MicrosoftDefenderEnabled].BoolValue ?? false,
            TemplateName = template.Name
        };

        // Several groups are joined with ", ", for example two groups give "A, B". An empty or
        // absent list leaves the field unchanged.
        var wsusOsGroups = settings[WinAgentSettingsKey.WsusOsForFeatureUpdateGroup].Get<WsusOsGroup[]>();
        if (wsusOsGroups is not null && wsusOsGroups.Any())
            windowsAgentPolicyReportTemplateData.OperatingSystemFeatureUpdate = string.Join(", ", wsusOsGroups.Select(w => w.ToString()));

        // Asks the controller for the Autopilot profile name linked to these settings; the whole
        // settings dictionary is passed, not one key.
        windowsAgentPolicyReportTemplateData.AutopilotTemplate = await _windowsAgentController.Value.GetAssignedWindowsAutopilotProfileNameToDeviceSettings(organization.Id, settings);

        var cleanupSettings = settings[WinAgentSettingsKey.CleanupSettings].Get<CleanupSettings>();
        // Disk cleanup counts as enabled only when its scheduled task runs automatically; the same
        // rule applies to third-party patching below.
        if (cleanupSettings is not null)
            windowsAgentPolicyReportTemplateData.DiskCleanupEnabled = cleanupSettings.TaskSchedule.AutoRun;

        var wingetSettings = settings[WinAgentSettingsKey.WingetSettings].Get<WingetSettings>();
        if (wingetSettings is not null)
            windowsAgentPolicyReportTemplateData.ThirdPartyPatchingEnabled = wingetSettings.TaskSchedule.AutoRun;

        var windowsUpdateSettings = settings[WinAgentSettingsKey.WindowsUpdateSettings].Get<WindowsUpdateSettings>();
        // NoAutoUpdate wins over the option: when set, the cell reads "Disabled" whatever
        // AuOptions holds. Otherwise AuOptions is written as text, or empty when it is null.
        if (windowsUpdateSettings is not null)
            windowsAgentPolicyReportTemplateData.WindowsUpdateSettings = windowsUpdateSettings.NoAutoUpdate ? "Disabled" : windowsUpdateSettings.AuOptions?.ToString() ?? string.Empty;

        var intuneSettings = settings[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
        if (intuneSettings is not null)
        {
            // Null collections become empty ones before any use. GetMissingBaselineSettingsCount
            // and GetNotMatchingBaselineSettingsCount call ContainsKey and TryGetValue on all
            // three without null checks.
            intuneSettings.TextSettings ??= [];
            intuneSettings.ToggleSettings ??= [];
            intuneSettings.SelectSettings ??= [];

            windowsAgentPolicyReportTemplateData.IntuneManagementValue = intuneSettings.IntuneAssignmentEnabled;
            windowsAgentPolicyReportTemplateData.PolicyCreationValue = intuneSettings.IntuneProfileEnabled;
            // Active settings are the sum of the three kinds, for example 3 text, 2 toggle and 1
            // select give 6.
            windowsAgentPolicyReportTemplateData.NumberOfActiveIntuneSettings = (intuneSettings.SelectSettings?.Count ?? 0)
                + (intuneSettings.TextSettings?.Count ?? 0) + (intuneSettings.ToggleSettings?.Count ?? 0);

            // A failed device count is logged and the count keeps its default, so one failing
            // lookup does not drop the template or the organization.
            try
            {
                windowsAgentPolicyReportTemplateData.NumberOfDevicesWithTemplateApplied =
                    await _microsoftOnlineServicesController.Value.GetOrganizationTemplateIntuneConfiguredDevicesCount(organization.Id, template);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex.ToString());
            }

            // Settings from all baseline templates are flattened into one list. A SettingId
            // present in two baselines is therefore checked, and can be counted, twice.
            var baselineSettings = baselinePolicies.SelectMany(s => s.IntuneDeviceTemplateSetting).ToArray();
            windowsAgentPolicyReportTemplateData.NumberOfMissingBaselineSettings =
                GetMissingBaselineSettingsCount(baselineSettings, intuneSettings);
            windowsAgentPolicyReportTemplateData.NumberOfNotMatchingBaselineSettings =
                GetNotMatchingBaselineSettingsCount(baselineSettings, intuneSettings);
        }

        return windowsAgentPolicyReportTemplateData;
    }

    /// <summary>
    /// Counts baseline settings the template holds with a different value. Values equal to the
    /// "[TenantId]" placeholder, in any letter case, are skipped. Each SettingId is looked up in
    /// the text, toggle and select dictionaries in that order, and the first match decides.
    /// Settings found in none of them are left to GetMissingBaselineSettingsCount.
    /// </summary>
    private int GetNotMatchingBaselineSettingsCount(IntuneDeviceTemplateSettingEntity[] baselineSettings, DeviceIntuneSettings intuneSettings)
    {
        var notMatchingCount = 0;

        foreach (var baselineSetting in baselineSettings)
        {
            // The placeholder is skipped only here, so a placeholder setting absent from the
            // template still counts as missing.
            if (!string.IsNullOrEmpty(baselineSetting.SettingValue) && baselineSetting.SettingValue.Equals("[TenantId]", StringComparison.InvariantCultureIgnoreCase))
                continue;

            if (intuneSettings.TextSettings.TryGetValue(baselineSetting.SettingsCatalog.SettingId, out var textValue))
            {
                // The text comparison is exact and case-sensitive. A null baseline value never
                // equals a stored string, so it counts as not matching.
                if (!textValue.Equals(baselineSetting.SettingValue))
                    notMatchingCount++;
            }
            else if (intuneSettings.ToggleSettings.TryGetValue(baselineSetting.SettingsCatalog.SettingId, out var toggleValue))
            {
                // An unparseable baseline value parses to false. For example, baseline "true"
                // against a false toggle counts one, while baseline "yes" against a false toggle
                // counts none.
                bool.TryParse(baselineSetting.SettingValue, out var result);
                if (toggleValue != result)
                    notMatchingCount++;
            }
            else if (intuneSettings.SelectSettings.TryGetValue(baselineSetting.SettingsCatalog.SettingId, out var intValue))
            {
                // An unparseable baseline value parses to 0. For example, baseline "5" against a
                // stored 5 matches, and baseline "" against a stored 0 also matches.
                int.TryParse(baselineSetting.SettingValue, out var result);
                if (intValue != result)
                    notMatchingCount++;
            }
        }

        return notMatchingCount;
    }

    /// <summary>
    /// A baseline setting is missing when its SettingId is a key in none of the three dictionaries.
    /// For example, ten baseline settings with seven present give 3.
    /// </summary>
    private int GetMissingBaselineSettingsCount(IntuneDeviceTemplateSettingEntity[] baselineSettings, DeviceIntuneSettings intuneSettings)
        => baselineSettings.Where(s => !intuneSettings.TextSettings.ContainsKey(s.SettingsCatalog.SettingId)
            && !intuneSettings.SelectSettings.ContainsKey(s.SettingsCatalog.SettingId)
            && !intuneSettings.ToggleSettings.ContainsKey(s.SettingsCatalog.SettingId)).Count();

    /// <summary>
    /// The report has one sheet; more sheets would be added to this collection.
    /// </summary>
    private IEnumerable<ExcelSheetReportData> GetReportSheets(WindowsAgentPolicyReportData[] reportData)
    {
        return
        [
            GetMainSheet(reportData)
        ];
    }

    /// <summary>
    /// Rows are grouped by customer name. One row holds only the customer, then each organization
    /// gets a row with its name and service level, then one row per template. For example, one
    /// customer with two organizations of three templates each gives 1 + 2 + 6 = 9 rows.
    /// </summary>
    private ExcelSheetReportData GetMainSheet(WindowsAgentPolicyReportData[] reportData)
    {
        var columns = GetColumns();

        // GroupBy keeps customers in the order their first record appears, and records within a
        // group keep their input order.
        foreach (var customer in reportData.GroupBy(o => o.Customer))
        {
            AddOrganizationData(columns, customer.Key, null, null);

            foreach (var data in customer)
            {
                AddOrganizationData(columns, null, data.Organization.OrganizationId, data.ServiceLevel);

                // Templates are written straight after their organization row, so a template row
                // belongs to the nearest organization row above it.
                foreach (var data1 in data.TemplatesData)
                    AddTemplateData(columns, data1);
            }
        }

        // The sheet takes the column objects themselves, so every value added above ends up in the
        // sheet.
        return new ExcelSheetReportData
        {
            Name = "Report Data",
            Columns = columns.Values
        };
    }

    /// <summary>
    /// Writes a customer or organization row. The given name fields go into the first three
    /// columns, and every template column gets null so the columns stay the same length. Callers
    /// pass null for whichever of the customer or organization parts does not apply to the row.
    /// </summary>
    private void AddOrganizationData(Dictionary<string, ExcelSheetColumn> columns, string? customerName,
        string? organizationName, string? serviceLevel)
    {
        columns[nameof(WindowsAgentPolicyReportData.Customer)].Values.Add(customerName);
        columns[nameof(WindowsAgentPolicyReportData.Organization)].Values.Add(organizationName);
        columns[nameof(WindowsAgentPolicyReportData.ServiceLevel)].Values.Add(serviceLevel);

        columns[nameof(WindowsAgentPolicyReportTemplateData.TemplateName)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfDevicesWithTemplateApplied)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.PolicyCreationValue)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneManagementValue)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfActiveIntuneSettings)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfMissingBaselineSettings)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfNotMatchingBaselineSettings)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.ThirdPartyPatchingEnabled)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.LocalAdminEnabled)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.WindowsUpdateSettings)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.DiskCleanupEnabled)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneDeviceOwnership)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneCreateDeviceGroup)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.AutopilotTemplate)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.OperatingSystemFeatureUpdate)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.MicrosoftDefenderEnabled)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportTemplateData.AutoEnrollDeviceInIntune)].Values.Add(null);
    }

    /// <summary>
    /// Writes a template row. The first three columns are blank, and values go in the other
    /// seventeen. Numbers and booleans use the invariant culture, so booleans read "True" or
    /// "False" and counts carry no group separators, whatever the server locale.
    /// </summary>
    private void AddTemplateData(Dictionary<string, ExcelSheetColumn> columns, WindowsAgentPolicyReportTemplateData templateData)
    {
        columns[nameof(WindowsAgentPolicyReportData.Customer)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportData.Organization)].Values.Add(null);
        columns[nameof(WindowsAgentPolicyReportData.ServiceLevel)].Values.Add(null);

        columns[nameof(WindowsAgentPolicyReportTemplateData.TemplateName)].Values.Add(templateData.TemplateName);
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfDevicesWithTemplateApplied)].Values.Add(templateData.NumberOfDevicesWithTemplateApplied.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.PolicyCreationValue)].Values.Add(templateData.PolicyCreationValue.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneManagementValue)].Values.Add(templateData.IntuneManagementValue.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfActiveIntuneSettings)].Values.Add(templateData.NumberOfActiveIntuneSettings.ToString(CultureInfo.InvariantCulture));

        // Counts above zero are prefixed with ExcelReportGenerator.Red so the generator can mark
        // them. For example, 2 is written as Red followed by "2", while 0 is written as "0" with
        // no prefix.
        var color = templateData.NumberOfMissingBaselineSettings > 0 ? ExcelReportGenerator.Red : string.Empty;
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfMissingBaselineSettings)].Values.Add($"{color}{templateData.NumberOfMissingBaselineSettings}");

        color = templateData.NumberOfNotMatchingBaselineSettings > 0 ? ExcelReportGenerator.Red : string.Empty;
        columns[nameof(WindowsAgentPolicyReportTemplateData.NumberOfNotMatchingBaselineSettings)].Values.Add($"{color}{templateData.NumberOfNotMatchingBaselineSettings}");
        columns[nameof(WindowsAgentPolicyReportTemplateData.ThirdPartyPatchingEnabled)].Values.Add(templateData.ThirdPartyPatchingEnabled.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.LocalAdminEnabled)].Values.Add(templateData.LocalAdminEnabled.ToString(CultureInfo.InvariantCulture));
        // Text fields are copied as they are, including null when collection left them unset.
        columns[nameof(WindowsAgentPolicyReportTemplateData.WindowsUpdateSettings)].Values.Add(templateData.WindowsUpdateSettings);
        columns[nameof(WindowsAgentPolicyReportTemplateData.DiskCleanupEnabled)].Values.Add(templateData.DiskCleanupEnabled.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneDeviceOwnership)].Values.Add(templateData.IntuneDeviceOwnership);
        columns[nameof(WindowsAgentPolicyReportTemplateData.IntuneCreateDeviceGroup)].Values.Add(templateData.IntuneCreateDeviceGroup.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.AutopilotTemplate)].Values.Add(templateData.AutopilotTemplate);
        columns[nameof(WindowsAgentPolicyReportTemplateData.OperatingSystemFeatureUpdate)].Values.Add(templateData.OperatingSystemFeatureUpdate);
        columns[nameof(WindowsAgentPolicyReportTemplateData.MicrosoftDefenderEnabled)].Values.Add(templateData.MicrosoftDefenderEnabled.ToString(CultureInfo.InvariantCulture));
        columns[nameof(WindowsAgentPolicyReportTemplateData.AutoEnrollDeviceInIntune)].Values.Add(templateData.AutoEnrollDeviceInIntune.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Column keys are property names taken with nameof, so AddOrganizationData and AddTemplateData
    /// index the same entries. Each entry is built with a header text and a number by
    /// CreateExcelSheetColumn. A new column needs a matching value in both add methods, or the
    /// columns fall out of step.
    /// </summary>
    private Dictionary<string, ExcelSheetColumn> GetColumns()
    {
        return new Dictionary<string, ExcelSheetColumn>
        {
            {nameof(WindowsAgentPolicyReportData.Customer), CreateExcelSheetColumn("Customer", 20)},
            {nameof(WindowsAgentPolicyReportData.Organization), CreateExcelSheetColumn("Organization", 20)},
            {nameof(WindowsAgentPolicyReportData.ServiceLevel), CreateExcelSheetColumn("Service Level Name", 20)},
            {nameof(WindowsAgentPolicyReportTemplateData.TemplateName), CreateExcelSheetColumn("Device Template", 20)},
            {nameof(WindowsAgentPolicyReportTemplateData.NumberOfDevicesWithTemplateApplied), CreateExcelSheetColumn("Number of Devices with Template Applied", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.PolicyCreationValue), CreateExcelSheetColumn("Policy Creation Value", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.IntuneManagementValue), CreateExcelSheetColumn("Intune Management Value", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.NumberOfActiveIntuneSettings), CreateExcelSheetColumn("Number of Active Intune Settings", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.NumberOfMissingBaselineSettings), CreateExcelSheetColumn("Number of Missing Baseline Settings", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.NumberOfNotMatchingBaselineSettings), CreateExcelSheetColumn("Number of Settings Where Value Doesn’t Match the Baseline", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.ThirdPartyPatchingEnabled), CreateExcelSheetColumn("3rd Party Patching Enabled", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.LocalAdminEnabled), CreateExcelSheetColumn("Local Admin Enabled", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.WindowsUpdateSettings), CreateExcelSheetColumn("Windows Update Settings", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.DiskCleanupEnabled), CreateExcelSheetColumn("Disk Cleanup Enabled", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.IntuneDeviceOwnership), CreateExcelSheetColumn("Intune Device Ownership", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.IntuneCreateDeviceGroup), CreateExcelSheetColumn("Intune Create AAD Device Group", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.AutopilotTemplate), CreateExcelSheetColumn("Autopilot Template", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.OperatingSystemFeatureUpdate), CreateExcelSheetColumn("OS Feature Update", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.MicrosoftDefenderEnabled), CreateExcelSheetColumn("Microsoft Defender Enabled", 30)},
            {nameof(WindowsAgentPolicyReportTemplateData.AutoEnrollDeviceInIntune), CreateExcelSheetColumn("Auto-Enroll Device in Intune if Member of Azure AD", 30)}
        };
    }
}
