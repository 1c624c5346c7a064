/*
 * Builds an Excel workbook that describes one Windows agent settings template, seen from an
 * organization item, and returns it as bytes. GetReportData loads the template through the
 * controller, and GetReportSheets builds six sheets from it in a fixed order before
 * ExcelReportGenerator turns them into a file. Each sheet starts from a column-definition iterator
 * and then grows row by row through the PopulateColumns overloads, which add one cell to every
 * column per call. Labels are looked up in resources stored beside DeviceTemplateGeneralSettings,
 * booleans are written as Enabled/Disabled, and enum values are shown by name or Description
 * attribute. Any exception is written to a task log and null is returned in place of the workbook.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;

using DocumentFormat.OpenXml.Spreadsheet;

using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;

using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Managers
{
    /// <summary>
    /// Turns a stored template into sheets of string cells. The controller supplies the data and
    /// the task manager records failures; neither is used for anything else here.
    /// </summary>
    public class DevicesTemplateReportManager : ReportManager
    {
        private readonly IWindowsAgentController _windowsAgentController;
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Both dependencies are stored as given. Every sheet builder that reads devices,
        /// workspaces or Intune catalogs goes through the controller.
        /// </summary>
        public DevicesTemplateReportManager(IWindowsAgentController windowsAgentController, ITaskManager taskManager)
        {
            _windowsAgentController = windowsAgentController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Callers get either the workbook bytes or null. Null means an exception was raised
        /// somewhere while loading the template, building a sheet or generating the file, and that
        /// the error was already written to a task log.
        /// </summary>
        public async Task<byte[]> GetReportData(int templateId, int orgItemId)
        {
            try
            {
                await Task.CompletedTask;

                // The template id selects the settings object that every sheet reads from.
                // orgItemId is passed on separately because some sheets filter or look data up by
                // organization.
                WinAgentSettings template = _windowsAgentController.GetWinAgentSettings(templateId);

                // The sheet array is handed to the generator in the order GetReportSheets built
                // it.
                ExcelReportGenerator generator = new ExcelReportGenerator((await GetReportSheets(template, orgItemId)).ToArray());

                return generator.Generate().ToArray();
            }
            catch (Exception ex)
            {
                // A task named for this report is opened only to record the exception. The using
                // block closes it after WriteError and before the null result reaches the caller.
                using (_taskManager.StartTask("DEVICES_TEMPLATE_REPORT", "GenerateDevicesTemplateReportFile"))
                {
                    _taskManager.WriteError(ex);
                    return null;
                }
            }
        }

        #region Private

        /// <summary>
        /// Sheets are built one after another and appended in this order: Device Profile, Security
        /// Hardening, Intune Policies, Trusted Sites, Managed Applications and Devices. Only the
        /// Intune sheet is awaited, because it loads a catalog asynchronously. An exception in any
        /// builder ends the whole report.
        /// </summary>
        private async Task<ExcelSheetReportData[]> GetReportSheets(WinAgentSettings template, int orgItemId)
        {
            var sheets = new List<ExcelSheetReportData>();

            sheets.Add(GetDeviceProfileSheet(template));
            sheets.Add(GetSecurityHardeningSheet(template, orgItemId));
            sheets.Add(await GetIntunePoliciesSheet(template));
            sheets.Add(GetTrustedSitesSheet(template));
            sheets.Add(GetManagedApplicationsSheet(template, orgItemId));
            sheets.Add(GetDevicesSheet(template, orgItemId));

            return sheets.ToArray();
        }

        /// <summary>
        /// Lists each device tied to the template with its connection status, one row per device in
        /// the order the paged query returns them.
        /// </summary>
        private ExcelSheetReportData GetDevicesSheet(WinAgentSettings template, int orgItemId)
        {
            ExcelSheetColumn[] columns = GetDevicesSheetColumns().ToArray();
            // The query asks for page 0 with a page size of int.MaxValue, restricted to this
            // template's setting id and organization item.
            DevicesPaged devicesPaged = _windowsAgentController.GetDevicesPagedByFilter(new DevicesFilterPaged
            {
                SettingId = template.Id,
                OrgItemId = orgItemId,
                FilterColumn = string.Empty,
                FilterValue = "%%",
                PageIndex = 0,
                PageSize = int.MaxValue,
                PropertyFilter = new DevicePropertyFilterModel { Value = default(DevicePropertyFilter) }
            }
            );
            // The cache holds device settings by organization item, setting id and device type, so
            // devices that share all three cause only one controller lookup during this call. It
            // is created fresh per call and is not kept between reports.
            ConcurrentDictionary<string, OrganizationDeviceSettings> cache = new ConcurrentDictionary<string, OrganizationDeviceSettings>();

            foreach (var item in devicesPaged.Items)
            {
                var connectStatus = DeviceStatusHelper.GetDeviceConnectStatus(
                    cache.GetOrAdd($"{item.ItemID}|{item.SettingId}|{item.DeviceType}", key =>
                    {
                        // The factory rebuilds its arguments from the key itself. For ItemID 12, a
                        // null SettingId and some device type, the key is "12||" followed by the
                        // type name. The middle part is then empty, so null is passed as the
                        // setting id, and the type name is parsed back into DeviceType.
                        var p = key.Split('|');
                        return _windowsAgentController.GetOrganizationDeviceSettingsBySettingId(
                            int.Parse(p[0]),
                            !string.IsNullOrEmpty(p[1]) ? int.Parse(p[1]) : null,
                            (DeviceType)Enum.Parse(typeof(DeviceType), p[2])
                        );
                    }),
                    item.LastHeartbeat
                );

                // Uses the two-column overload, matching the Name and Status columns of this
                // sheet.
                PopulateColumns(columns, item.Name, connectStatus.ToString());
            }
            return new ExcelSheetReportData
            {
                Columns = columns,
                Name = "Devices"
            };
        }

        /// <summary>
        /// Lists the template's Intune options and catalog settings in a four-column layout of
        /// category, name, value and description.
        /// </summary>
        private async Task<ExcelSheetReportData> GetIntunePoliciesSheet(WinAgentSettings template)
        {
            ExcelSheetColumn[] columns = GetIntunePoliciesSheetColumns().ToArray();
            // If no Intune settings are stored, the method returns the sheet with its headers and
            // no rows.
            DeviceIntuneSettings settings = template[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
            ExcelSheetReportData result = new ExcelSheetReportData
            {
                Name = "Intune Policies",
                Columns = columns
            };

            if (settings == null)
            {
                return result;
            }

            // These two rows come before any catalog rows and leave the category cell empty. They
            // show only whether the Intune profile and the assignment are turned on.
            PopulateColumns(columns, string.Empty, Localize("IntuneProfileEnabled"), BoolToString(settings.IntuneProfileEnabled), string.Empty);
            PopulateColumns(columns, string.Empty, Localize("IntuneAssignmentEnabled"), BoolToString(settings.IntuneAssignmentEnabled), string.Empty);

            // The catalog is loaded for the Windows platform using the stored settings and grouped
            // by category. Groups keep the order in which each category first appears in the
            // catalog.
            var policies = (await _windowsAgentController.LoadTemplateIntuneCatalogSettings(settings, IntuneSettingsPlatformType.Windows)).GroupBy(s => s.Category).ToArray();
            string category = string.Empty;

            foreach (var policy in policies)
            {
                // Every row of a category carries that category's name. With categories A, B and
                // C, the section cells read "A", "B" and "C".
                category = policy.Key;

                // Inside a category, settings are grouped by RootDefinitionId so that a root
                // setting and the settings tied to it are written next to each other.
                foreach (var setting in policy.GroupBy(s => s.RootDefinitionId).ToArray())
                {
                    if (setting.Any())
                    {
                        // A group with a single member is written as it is, whether or not that
                        // member is a root.
                        if (setting.Count() == 1)
                        {
                            var item = setting.First();

                            PopulateColumns(columns, category, item.DisplayName, GetIntuneSettingValue(item, settings), item.Description);
                        }
                        else
                        {
                            // The root is the member whose own SettingId equals the group's
                            // RootDefinitionId.
                            IntuneSetting root = setting.FirstOrDefault(s => s.SettingId == s.RootDefinitionId);

                            // When no root is present, nothing can be ordered around it, so every
                            // member is written in catalog order and the loop moves on to the next
                            // group.
                            if (root == null)
                            {
                                foreach (var item in setting)
                                {
                                    PopulateColumns(columns, category, item.DisplayName, GetIntuneSettingValue(item, settings), item.Description);
                                }

                                continue;
                            }

                            // With a root present, the order is: root first, then members whose
                            // dependencies name the root as parent, then all other non-root
                            // members. For a group {C2, R, C1}, where C1 depends on R and C2 has
                            // no dependencies, the rows read R, C1, C2.
                            PopulateColumns(columns, category, root.DisplayName, GetIntuneSettingValue(root, settings), root.Description);

                            foreach (var dependentSetting in setting.Where(i => i.SettingId != i.RootDefinitionId && i.Dependencies != null && i.Dependencies.Any(d => !string.IsNullOrEmpty(d.ParentSettingId) && d.ParentSettingId == i.RootDefinitionId)))
                            {
                                PopulateColumns(columns, category, dependentSetting.DisplayName, GetIntuneSettingValue(dependentSetting, settings), dependentSetting.Description);
                            }

                            // This selects the non-root members that the previous loop skipped:
                            // those with no dependency list, an empty one, or no dependency
                            // pointing at the root. Together the two loops write each non-root
                            // member once.
                            foreach (var other in setting.Where(i => i.SettingId != i.RootDefinitionId && (i.Dependencies == null || !i.Dependencies.Any() || !i.Dependencies.Any(d => !string.IsNullOrEmpty(d.ParentSettingId) && d.ParentSettingId == i.RootDefinitionId))))
                            {
                                PopulateColumns(columns, category, other.DisplayName, GetIntuneSettingValue(other, settings), other.Description);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Two-column sheet of workspace and application settings. Each boolean setting that has no
        /// value is written as Disabled.
        /// </summary>
        private ExcelSheetReportData GetManagedApplicationsSheet(WinAgentSettings template, int orgItemId)
        {
            ExcelSheetColumn[] columns = GetManagedApplicationsSheetColumns().ToArray();
            ExcelSheetReportData result = new ExcelSheetReportData();

            result.Name = "Managed Applications";
            result.Columns = columns;

            // The template stores a Log Analytics workspace id. The sheet shows that workspace's
            // name instead.
            WinAgentSettingsValue workspaceId = template[WinAgentSettingsKey.LogAnalyticsWorkspaceId];
            string workspaceName = string.Empty;

            // The workspace list for the organization item is fetched only when an id is stored.
            // If no workspace carries that id, the cell is left empty.
            if (workspaceId != null && !string.IsNullOrEmpty(workspaceId.Value))
            {
                workspaceName = _windowsAgentController.GetAzureLogAnalyticsWorkspaces(orgItemId).FirstOrDefault(w => w.WorkspaceId == workspaceId.StringValue)?.Name ?? string.Empty;
            }

            PopulateColumns(columns, Localize("LogAnalyticsWorkspaceId"), workspaceName);
            // BoolValue is nullable; `?? false` makes a missing value show as Disabled rather than
            // stopping the row.
            PopulateColumns(columns, Localize("ScreenConnectIntegration"), BoolToString(template[WinAgentSettingsKey.ScreenConnectIntegration].BoolValue ?? false));
            PopulateColumns(columns, Localize("ScreenConnectUrl"), template[WinAgentSettingsKey.ScreenConnectUrl].StringValue);
            PopulateColumns(columns, Localize("SetupO365"), BoolToString(template[WinAgentSettingsKey.SetupO365].BoolValue ?? false));
            PopulateColumns(columns, Localize("TSPrintEnabled"), BoolToString(template[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("TSScanEnabled"), BoolToString(template[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("PurviewInfoProtectionEnabled"), BoolToString(template[WinAgentSettingsKey.PurviewInfoProtectionEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("MicrosoftTeamsEnabled"), BoolToString(template[WinAgentSettingsKey.MicrosoftTeamsEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("GoogleChromeEnabled"), BoolToString(template[WinAgentSettingsKey.GoogleChromeEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("AcrobatReaderEnabled"), BoolToString(template[WinAgentSettingsKey.AcrobatReaderEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("MimecastForOutlookEnabled"), BoolToString(template[WinAgentSettingsKey.MimecastForOutlookEnabled].BoolValue ?? false));
            PopulateColumns(columns, Localize("PhishAlertOutlookPluginEnabled"), BoolToString(template[WinAgentSettingsKey.PhishAlertOutlookPluginEnabled].BoolValue ?? false));

            return result;
        }

        /// <summary>
        /// Three-column sheet. Four rows for the zone levels come first, followed by one row per
        /// trusted site.
        /// </summary>
        private ExcelSheetReportData GetTrustedSitesSheet(WinAgentSettings template)
        {
            ExcelSheetColumn[] columns = GetTrustedSitesSheetColumns().ToArray();
            ExcelSheetReportData result = new ExcelSheetReportData
            {
                Name = "Trusted Sites",
                Columns = columns
            };
            // The four zone rows use the ToString text of each level, and their comment cell is
            // left empty.
            InternetZoneSettings internetZoneSettings = template[WinAgentSettingsKey.InternetZoneSettings].Get<InternetZoneSettings>();

            PopulateColumns(columns, Localize("Intranet"), internetZoneSettings.Intranet.ToString(), string.Empty);
            PopulateColumns(columns, Localize("Trusted"), internetZoneSettings.Trusted.ToString(), string.Empty);
            PopulateColumns(columns, Localize("Internet"), internetZoneSettings.Internet.ToString(), string.Empty);
            PopulateColumns(columns, Localize("Restricted"), internetZoneSettings.Restricted.ToString(), string.Empty);

            // The site list is optional. A null or empty list adds no rows after the zone rows.
            List<TrustedSite> trustedSites = template[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>();

            if (trustedSites != null && trustedSites.Any())
            {
                foreach (var site in trustedSites)
                {
                    // A site's URL, zone and comment fill the three columns. A missing comment
                    // becomes an empty cell.
                    PopulateColumns(columns, site.Url, site.Zone.ToString(), site.Comment ?? string.Empty);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one row per security-type settings key, filling all four columns directly instead
        /// of going through PopulateColumns.
        /// </summary>
        private ExcelSheetReportData GetSecurityHardeningSheet(WinAgentSettings template, int orgItemId)
        {
            // When orgItemId is 0, every security key is listed; for any other value, only keys
            // marked inheritable are listed. The rows follow the order of KeysDic.
            IEnumerable<KeyValuePair<string, WinAgentSettingsKey>> keys = WinAgentSettingsKey.KeysDic.Where(s => s.Value.Type == WinAgentSettingsKeyType.Security && (orgItemId == 0 || s.Value.IsInheritable));
            ExcelSheetColumn[] columns = GetSecurityHardeningSheetColumns().ToArray();

            foreach (var kvp in keys)
            {
                // A key with no boolean value is reported as Disabled.
                bool keyValue = template[kvp.Value].BoolValue ?? false;

                // The key name is used as a resource name, and the name with ".Component" added
                // supplies the related-component cell. Without such a resource, the raw name is
                // shown.
                columns[0].Values.Add(Localize(kvp.Key));
                columns[1].Values.Add(Localize(kvp.Key + ".Component"));
                // The Type column holds this same fixed text in every row.
                columns[2].Values.Add("Configuration change");
                columns[3].Values.Add(BoolToString(keyValue));
            }

            return new ExcelSheetReportData
            {
                Name = "Security Hardening",
                Columns = columns
            };
        }

        /// <summary>
        /// Builds the general settings section with reflection, then appends the Windows Update,
        /// Winget, firewall and cleanup sections, in that order.
        /// </summary>
        private ExcelSheetReportData GetDeviceProfileSheet(WinAgentSettings template)
        {
            DeviceTemplateGeneralSettings generalSettings = new DeviceTemplateGeneralSettings();
            // A fresh DeviceTemplateGeneralSettings instance is read here. Its property values are
            // the settings keys to look up, not settings values.
            var properties = generalSettings.GetType().GetProperties();
            ExcelSheetColumn[] columns = GetDeviceProfileSheetColumns().ToArray();

            foreach (var property in properties)
            {
                var value = property.GetValue(generalSettings);

                // Properties with a null value map to no key and produce no row.
                if (value == null)
                {
                    continue;
                }

                // The cast requires each non-null property value to be a WinAgentSettingsKey. The
                // property name serves as the resource name for the row label.
                var key = (WinAgentSettingsKey)value;
                var valueItem = template[key];

                // A stored value that parses as a boolean ("true" or "false", in any case) is
                // shown as Enabled/Disabled. Anything else goes through GetValue, which can turn a
                // number into an enum member name. The section cell comes from the property's
                // section attribute, or is empty.
                PopulateColumns(columns, GetSectionName(property), Localize(property.Name), bool.TryParse(valueItem.Value, out bool flag) ? BoolToString(flag) : GetValue(valueItem.Value, property));
            }

            // Each structured section is read from its own key and deserialized with Get<T>, and
            // its rows go under the rows written by the general properties.
            PopulateWindowsUpdateSettings(columns, template[WinAgentSettingsKey.WindowsUpdateSettings].Get<WindowsUpdateSettings>());
            PopulateWingetSettings(columns, template[WinAgentSettingsKey.WingetSettings].Get<WingetSettings>());
            PopulateFirewallSettings(columns, template[WinAgentSettingsKey.FirewallSettings].Get<FirewallSettings>());
            PopulateCleanupSettings(columns, template[WinAgentSettingsKey.CleanupSettings].Get<CleanupSettings>());

            return new ExcelSheetReportData
            {
                Name = "Device Profile",
                Columns = columns
            };
        }

        /// <summary>
        /// Writes the shared schedule rows for a section. The section name appears only on the
        /// first row; later rows leave the section cell empty, so the name sits once above its
        /// group.
        /// </summary>
        private void PopulateTaskScheduleSettings(ExcelSheetColumn[] columns, TaskSchedule settings, string section)
        {
            // AutoRun is formatted with the invariant culture, so its text does not depend on the
            // server's locale.
            PopulateColumns(columns, section, Localize("AutoRun"), settings.AutoRun.ToString(CultureInfo.InvariantCulture));
            PopulateColumns(columns, string.Empty, Localize("ScheduleType"), settings.ScheduleType.ToString());

            // Only the day that matters for the schedule type is written: day of month for
            // Monthly, day of week for Weekly, and neither for any other type.
            if (settings.ScheduleType == TaskScheduleType.Monthly)
            {
                PopulateColumns(columns, string.Empty, Localize("DayOfMonth"), settings.DayOfMonth.ToString());
            }
            else if (settings.ScheduleType == TaskScheduleType.Weekly)
            {
                PopulateColumns(columns, string.Empty, Localize("DayOfWeek"), settings.DayOfWeek.ToString());
            }

            // A missing start time leaves the cell empty. A present one is shown as a short time
            // string in the current culture.
            PopulateColumns(columns, string.Empty, Localize("StartTime"), settings.StartTime?.ToShortTimeString() ?? string.Empty);
        }

        /// <summary>
        /// The schedule rows come first and carry the "CleanupSettings" section label. Every
        /// cleanup category after them is a flag with an empty section cell.
        /// </summary>
        private void PopulateCleanupSettings(ExcelSheetColumn[] columns, CleanupSettings settings)
        {
            PopulateTaskScheduleSettings(columns, settings.TaskSchedule, Localize("CleanupSettings"));

            PopulateColumns(columns, string.Empty, Localize("TemporarySetupFiles"), BoolToString(settings.TemporarySetupFiles));
            PopulateColumns(columns, string.Empty, Localize("OldChkdskFiles"), BoolToString(settings.OldChkdskFiles));
            PopulateColumns(columns, string.Empty, Localize("SetupLogFiles"), BoolToString(settings.SetupLogFiles));
            PopulateColumns(columns, string.Empty, Localize("MicrosoftDefenderAntivirus"), BoolToString(settings.MicrosoftDefenderAntivirus));
            PopulateColumns(columns, string.Empty, Localize("DiagnosticDataViewerDatabaseFiles"), BoolToString(settings.DiagnosticDataViewerDatabaseFiles));
            PopulateColumns(columns, string.Empty, Localize("DownloadedProgramFiles"), BoolToString(settings.DownloadedProgramFiles));
            PopulateColumns(columns, string.Empty, Localize("TemporaryInternetFiles"), BoolToString(settings.TemporaryInternetFiles));
            PopulateColumns(columns, string.Empty, Localize("SystemErrorMemoryDumpFiles"), BoolToString(settings.SystemErrorMemoryDumpFiles));
            PopulateColumns(columns, string.Empty, Localize("SystemErrorMinidumpFiles"), BoolToString(settings.SystemErrorMinidumpFiles));
            PopulateColumns(columns, string.Empty, Localize("WindowsErrorReports"), BoolToString(settings.WindowsErrorReports));
            PopulateColumns(columns, string.Empty, Localize("BranchCache"), BoolToString(settings.BranchCache));
            PopulateColumns(columns, string.Empty, Localize("DirectXShaderCache"), BoolToString(settings.DirectXShaderCache));
            PopulateColumns(columns, string.Empty, Localize("DeliveryOptimizationFiles"), BoolToString(settings.DeliveryOptimizationFiles));
            PopulateColumns(columns, string.Empty, Localize("LanguageResourcesFiles"), BoolToString(settings.LanguageResourcesFiles));
            PopulateColumns(columns, string.Empty, Localize("RecycleBin"), BoolToString(settings.RecycleBin));
            PopulateColumns(columns, string.Empty, Localize("RetailDemoOfflineContent"), BoolToString(settings.RetailDemoOfflineContent));
            PopulateColumns(columns, string.Empty, Localize("TemporaryFiles"), BoolToString(settings.TemporaryFiles));
            PopulateColumns(columns, string.Empty, Localize("Thumbnails"), BoolToString(settings.Thumbnails));
            PopulateColumns(columns, string.Empty, Localize("UserFileHistory"), BoolToString(settings.UserFileHistory));
            PopulateColumns(columns, string.Empty, Localize("CatalogFilesForContentIndexer"), BoolToString(settings.CatalogFilesForContentIndexer));
            PopulateColumns(columns, string.Empty, Localize("Downloads"), BoolToString(settings.Downloads));
            PopulateColumns(columns, string.Empty, Localize("OfflineFiles"), BoolToString(settings.OfflineFiles));
            PopulateColumns(columns, string.Empty, Localize("WindowsUpgradeLogFiles"), BoolToString(settings.WindowsUpgradeLogFiles));
            PopulateColumns(columns, string.Empty, Localize("WindowsUpdateCleanup"), BoolToString(settings.WindowsUpdateCleanup));
        }

        /// <summary>
        /// Four rows. The section label is written only on the first one, EnforceFirewall.
        /// </summary>
        private void PopulateFirewallSettings(ExcelSheetColumn[] columns, FirewallSettings settings)
        {
            PopulateColumns(columns, Localize("FirewallSettings"), Localize("EnforceFirewall"), BoolToString(settings.EnforceFirewall));
            PopulateColumns(columns, string.Empty, Localize("PrivateNetworkEnabled"), BoolToString(settings.PrivateNetworkEnabled));
            PopulateColumns(columns, string.Empty, Localize("PublicNetworkEnabled"), BoolToString(settings.PublicNetworkEnabled));
            PopulateColumns(columns, string.Empty, Localize("DomainNetworkEnabled"), BoolToString(settings.DomainNetworkEnabled));
        }

        /// <summary>
        /// Same layout as cleanup: schedule rows under the "WingetSettings" label, then the reboot
        /// and user-context flags.
        /// </summary>
        private void PopulateWingetSettings(ExcelSheetColumn[] columns, WingetSettings settings)
        {
            PopulateTaskScheduleSettings(columns, settings.TaskSchedule, Localize("WingetSettings"));

            PopulateColumns(columns, string.Empty, Localize("AutoRebootWithLoggedUsers"), BoolToString(settings.AutoRebootWithLoggedUsers));
            PopulateColumns(columns, string.Empty, Localize("ShowRestartNotification"), BoolToString(settings.ShowRestartNotification));
            PopulateColumns(columns, string.Empty, Localize("RunUnderUserContext"), BoolToString(settings.RunUnderUserContext));
            PopulateColumns(columns, string.Empty, Localize("RunUserContextOnlyUnderAdministrator"), BoolToString(settings.RunUserContextOnlyUnderAdministrator));
        }

        /// <summary>
        /// Windows Update rows. Nullable values get a default here so that every row is always
        /// written.
        /// </summary>
        private void PopulateWindowsUpdateSettings(ExcelSheetColumn[] columns, WindowsUpdateSettings settings)
        {
            PopulateColumns(columns, Localize("WindowsUpdateSettings"), Localize("NoAutoUpdate"), BoolToString(settings.NoAutoUpdate));
            // When AuOptions is unset, the named default option is shown instead of an empty cell.
            PopulateColumns(columns, string.Empty, Localize("AuOptions"), GetEnumDescription(settings.AuOptions ?? WindowsUpdateOptions.KeepMyComputerUpToDateIsDisabledInAutomaticUpdates));
            // An unset install day, and the class policy source further down, fall back to the
            // enum's default (zero) value. That value is then shown through GetEnumDescription.
            PopulateColumns(columns, string.Empty, Localize("ScheduledInstallDay"), GetEnumDescription(settings.ScheduledInstallDay.GetValueOrDefault()));
            PopulateColumns(columns, string.Empty, Localize("ScheduledInstallTime"), settings.ScheduledInstallTime?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
            PopulateColumns(columns, string.Empty, Localize("NoAutoRebootWithLoggedOnUsers"), BoolToString(settings.NoAutoRebootWithLoggedOnUsers ?? false));
            PopulateColumns(columns, string.Empty, Localize("AlwaysAutoRebootAtScheduledTime"), BoolToString(settings.AlwaysAutoRebootAtScheduledTime));
            PopulateColumns(columns, string.Empty, Localize("AlwaysAutoRebootAtScheduledTimeMinutes"), settings.AlwaysAutoRebootAtScheduledTimeMinutes.ToString(CultureInfo.InvariantCulture));
            PopulateColumns(columns, string.Empty, Localize("IncludeRecommendedUpdates"), BoolToString(settings.IncludeRecommendedUpdates));
            PopulateColumns(columns, string.Empty, Localize("AllowMUUpdateService"), BoolToString(settings.AllowMUUpdateService));
            PopulateColumns(columns, string.Empty, Localize("SetAutoRestartRequiredNotificationDismissal"), BoolToString(settings.SetAutoRestartRequiredNotificationDismissal));
            PopulateColumns(columns, string.Empty, Localize("AutoRestartRequiredNotificationDismissal"), GetEnumDescription(settings.AutoRestartRequiredNotificationDismissal));
            PopulateColumns(columns, string.Empty, Localize("SetActiveHours"), BoolToString(settings.SetActiveHours));
            PopulateColumns(columns, string.Empty, Localize("ActiveHoursStart"), settings.ActiveHoursStart.ToString(CultureInfo.InvariantCulture));
            PopulateColumns(columns, string.Empty, Localize("ActiveHoursEnd"), settings.ActiveHoursEnd.ToString(CultureInfo.InvariantCulture));
            PopulateColumns(columns, string.Empty, Localize("CheckOSVersion"), BoolToString(settings.CheckOSVersion));
            PopulateColumns(columns, string.Empty, Localize("ClassPolicySource"), GetEnumDescription(settings.ClassPolicySource.GetValueOrDefault()));
        }

        /// <summary>
        /// Returns the member's Description attribute text if it has one, or its ToString text
        /// otherwise. For a value with no named member, ToString gives the number (for example
        /// "7"). GetMember then finds nothing, so the number is returned.
        /// </summary>
        private string GetEnumDescription<T>(T value)
            where T : Enum
        {
            MemberInfo[] memInfo = typeof(T).GetMember(value.ToString());

            if (memInfo.Length == 0)
            {
                return value.ToString();
            }

            // Only attributes declared directly on the member are read, and the first Description
            // attribute found is used.
            object[] attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                return ((DescriptionAttribute)attributes[0]).Description;
            }

            return value.ToString();
        }

        /// <summary>
        /// Used by the two-column sheets. Each call adds exactly one cell to each column, which
        /// keeps the columns the same length so that they line up as rows.
        /// </summary>
        private void PopulateColumns(ExcelSheetColumn[] columns, string name, string value)
        {
            columns[0].Values.Add(name);
            columns[1].Values.Add(value);
        }

        /// <summary>
        /// Used by the three-column sheets (Device Profile and Trusted Sites). The overload picked
        /// must match the sheet's column count; a call with more cells than the sheet has columns
        /// would index past the column array.
        /// </summary>
        private void PopulateColumns(ExcelSheetColumn[] columns, string section, string name, string value)
        {
            columns[0].Values.Add(section);
            columns[1].Values.Add(name);
            columns[2].Values.Add(value);
        }

        /// <summary>
        /// Used by the four-column Intune sheet. The cells are section, name, value and
        /// description, in that order.
        /// </summary>
        private void PopulateColumns(ExcelSheetColumn[] columns, string section, string name, string value, string description)
        {
            columns[0].Values.Add(section);
            columns[1].Values.Add(name);
            columns[2].Values.Add(value);
            columns[3].Values.Add(description);
        }

        /// <summary>
        /// Reads the section label from the property's DevicesTemplateSectionAttribute. A property
        /// without the attribute gets an empty section cell.
        /// </summary>
        private string GetSectionName(PropertyInfo property)
        {
            if (!Attribute.IsDefined(property, typeof(DevicesTemplateSectionAttribute)))
            {
                return string.Empty;
            }

            DevicesTemplateSectionAttribute attribute = (DevicesTemplateSectionAttribute)Attribute.GetCustomAttribute(property, typeof(DevicesTemplateSectionAttribute));

            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.SectionName;
        }

        /// <summary>
        /// An integer value is mapped to the enum member with that numeric value, as the settings
        /// store enums. Non-numeric text, a number no member has or a property without the enum
        /// attribute returns the raw string.
        /// </summary>
        private string GetValue(string value, PropertyInfo property)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            if (!int.TryParse(value, out int result))
            {
                return value;
            }

            if (!Attribute.IsDefined(property, typeof(DevicesTemplateEnumTypeAttribute)))
            {
                return value;
            }

            DevicesTemplateEnumTypeAttribute attribute = (DevicesTemplateEnumTypeAttribute)Attribute.GetCustomAttribute(property, typeof(DevicesTemplateEnumTypeAttribute));

            if (attribute == null)
            {
                return value;
            }

            if (Enum.IsDefined(attribute.EnumType, result))
            {
                return Enum.ToObject(attribute.EnumType, result).ToString();
            }

            return value;
        }

        /// <summary>
        /// Looks the name up as a resource string in the resource set named after
        /// DeviceTemplateGeneralSettings, in its assembly. A missing or empty entry returns the
        /// name unchanged, so unknown keys show up as their raw identifiers.
        /// </summary>
        private static string Localize(string name)
        {
            Type resourceType = typeof(DeviceTemplateGeneralSettings);

            if (string.IsNullOrEmpty(resourceType.FullName))
            {
                return name;
            }

            // A new ResourceManager is created on every call. GetString without a culture argument
            // uses the current UI culture.
            ResourceManager resourceManager = new ResourceManager(resourceType.FullName, resourceType.Assembly);
            string localizedValue = resourceManager.GetString(name);

            if (!string.IsNullOrEmpty(localizedValue))
            {
                return localizedValue;
            }

            return name;
        }

        /// <summary>
        /// Each column getter yields new column definitions on every call, so sheets never share
        /// column objects or their value lists. The number of columns yielded sets which
        /// PopulateColumns overload the sheet must use.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GetDeviceProfileSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Section / Category", CellType = CellValues.String, Width = 30 };
            yield return new ExcelSheetColumn { Name = "Setting Name", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Setting Value", CellType = CellValues.String, Width = 30 };
        }

        private IEnumerable<ExcelSheetColumn> GetTrustedSitesSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Setting Name / URL", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Selected Value / Zone", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Comments (if set)", CellType = CellValues.String, Width = 50 };
        }

        private IEnumerable<ExcelSheetColumn> GetSecurityHardeningSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Setting Name", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Related Component", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Type", CellType = CellValues.String, Width = 30 };
            yield return new ExcelSheetColumn { Name = "Enabled (Enabled / Disabled)", CellType = CellValues.String, Width = 30 };
        }

        private IEnumerable<ExcelSheetColumn> GetManagedApplicationsSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Setting Name", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Setting Value", CellType = CellValues.String, Width = 50 };
        }

        private IEnumerable<ExcelSheetColumn> GetDevicesSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Name", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Status", CellType = CellValues.String, Width = 50 };
        }

        private IEnumerable<ExcelSheetColumn> GetIntunePoliciesSheetColumns()
        {
            yield return new ExcelSheetColumn { Name = "Section / Category", CellType = CellValues.String, Width = 30 };
            yield return new ExcelSheetColumn { Name = "Setting Name", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Selected Value", CellType = CellValues.String, Width = 50 };
            yield return new ExcelSheetColumn { Name = "Setting Description", CellType = CellValues.String, Width = 100 };
        }

        /// <summary>
        /// Every boolean cell in the workbook is written through this method, so the text is always
        /// Enabled or Disabled.
        /// </summary>
        private static string BoolToString(bool value)
        {
            return value ? "Enabled" : "Disabled";
        }

        /// <summary>
        /// Finds the stored value for one catalog setting by its SettingId. Text settings are
        /// checked before toggles, so an id present in both shows its text value. An id found in
        /// neither gives an empty cell.
        /// </summary>
        private string GetIntuneSettingValue(IntuneSetting setting, DeviceIntuneSettings settings)
        {
            if (settings.TextSettings.TryGetValue(setting.SettingId, out string textValue))
            {
                return GetIntuneTextSettingValue(setting, textValue);
            }

            if (settings.ToggleSettings.TryGetValue(setting.SettingId, out bool toggleValue))
            {
                return GetIntuneToggleSettingValue(setting, toggleValue);
            }

            return string.Empty;
        }

        /// <summary>
        /// A text value is translated through the setting's option list when one is defined, and
        /// shown as stored otherwise.
        /// </summary>
        private string GetIntuneTextSettingValue(IntuneSetting setting, string value)
        {
            if (!string.IsNullOrEmpty(setting.Options))
            {
                return GetSettingValue(value, setting.Options);
            }

            return value;
        }

        /// <summary>
        /// A toggle with options is matched as "True" or "False" against those options. A toggle
        /// without options is shown as Enabled/Disabled.
        /// </summary>
        private string GetIntuneToggleSettingValue(IntuneSetting setting, bool value)
        {
            if (!string.IsNullOrEmpty(setting.Options))
            {
                return GetSettingValue(value.ToString(), setting.Options);
            }

            return BoolToString(value);
        }

        /// <summary>
        /// Translates a stored value into the display name of a matching option. If nothing
        /// matches, the value is returned as given.
        /// </summary>
        private string GetSettingValue(string value, string options)
        {
            if (string.IsNullOrEmpty(options))
            {
                return value;
            }

            // Options are stored as a JSON array of IntuneOption. A null or empty array leaves the
            // value untranslated.
            var settingsOptions = JsonConvert.DeserializeObject<IntuneOption[]>(options);

            if (settingsOptions == null || !settingsOptions.Any())
            {
                return value;
            }

            // The first option whose ItemId, DisplayName or OptionValue equals the value, ignoring
            // case, wins. The comparison uses the current culture.
            IntuneOption settingOption = settingsOptions.FirstOrDefault(o => string.Equals(o.ItemId, value, StringComparison.CurrentCultureIgnoreCase)
            || string.Equals(o.DisplayName, value, StringComparison.CurrentCultureIgnoreCase)
            || string.Equals(o.OptionValue.Value, value, StringComparison.CurrentCultureIgnoreCase));

            if (settingOption != null)
            {
                return settingOption.DisplayName;
            }

            // A boolean value that matched no option directly is tried again as an option value of
            // "1" for true or "0" for false.
            if (bool.TryParse(value.ToLower(), out bool boolValue))
            {
                // If neither "1" nor "0" is present, the position of the option decides: false
                // takes the first option and true takes the second. For options [Block, Allow]
                // without 0/1 values, "True" shows Allow. With only one option, true finds
                // nothing, and the raw value is returned.
                settingOption = settingsOptions.FirstOrDefault(o => string.Equals(o.OptionValue.Value, boolValue
                ? "1"
                : "0", StringComparison.CurrentCultureIgnoreCase))
                ?? (boolValue
                ? settingsOptions.Length > 1 ? settingsOptions[1] : null
                : settingsOptions[0]);
            }

            if (settingOption != null)
            {
                return settingOption.DisplayName;
            }

            return value;
        }

        #endregion
    }
}
