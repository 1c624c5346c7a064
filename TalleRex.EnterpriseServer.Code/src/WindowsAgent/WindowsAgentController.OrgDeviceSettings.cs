/*
 * Builds the per-device settings package for a Windows agent by combining an organization's
 * WinAgentSettings values with device data, drive mappings, Azure Log Analytics, WSUS and RDS
 * service settings. GetOrgDeviceSettings resolves an organization item id from the settings, the
 * itemId argument or the device. It uses that id to key short-lived entries in _agentHotPathCache,
 * so repeated agent calls skip the data provider and controller lookups. The device record is
 * loaded lazily and shared by the Intune, cloud update, WSUS, RDS and migration steps. Derived
 * values are worked out first and then copied, with the raw settings, into one
 * OrganizationDeviceSettings object.
 */
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates;
using NodaTime;
using NodaTime.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.Unicode;
using System.Xml.Linq;
using System.Xml.Serialization;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>
    /// Either deviceGuid or itemId must be set. When preloadedDevice is given, it replaces the
    /// device lookup by guid, and its ItemId is the last resort for the drive mapping cache key.
    /// Throws when settings is null, when neither id is given, when Intune auto-enrollment is on
    /// but the guid matches no device, and when WSUS target grouping needs an organization that
    /// cannot be resolved or found.
    /// </summary>
    public OrganizationDeviceSettings GetOrgDeviceSettings(WinAgentSettings settings,
        Guid? deviceGuid,
        int? itemId,
        DeviceInfoLite preloadedDevice = null)
    {
        ArgumentNullException.ThrowIfNull(settings);
        // At least one id is needed because the uncached drive mapping lookup below falls back to
        // itemId only when no guid is given.
        if (!deviceGuid.HasValue && !itemId.HasValue)
        {
            throw new ArgumentException("Either deviceGuid or itemId must be provided.");
        }

        // The key prefers the item id on the settings, so every device of the same organization
        // shares one cached drive mapping list, even though the uncached lookup goes by device
        // guid first. With no key at all, the list is fetched on every call and never cached.
        var cacheKey = settings.ItemId ?? itemId ?? preloadedDevice?.ItemId;
        string[] driveMappings;
        if (cacheKey != null
            && _agentHotPathCache.TryGetValue($"agent_drivemapping_{cacheKey.Value}", out string[] cachedDriveMappings))
        {
            driveMappings = cachedDriveMappings;
        }
        else
        {
            // Lookup by device guid wins when both ids are given; the guard above ensures itemId
            // is set whenever the guid is absent.
            driveMappings = deviceGuid.HasValue
                ? _windowsAgentDataProvider.GetDriveMappingProvider(deviceGuid.Value)
                : _windowsAgentDataProvider.GetDriveMappingProvider(itemId!.Value);


            if (cacheKey != null)
            {
                // Entries live five minutes, so a changed drive mapping list may be served from
                // the cache for up to that long.
                _agentHotPathCache.Set($"agent_drivemapping_{cacheKey.Value}", driveMappings,
                    TimeSpan.FromMinutes(5));
            }
        }

        var trustedSites = settings[WinAgentSettingsKey.TrustedSites].Get<List<TrustedSite>>();
        // Remove inherited trusted sites that have a matching non-inherited entry
        if (trustedSites != null)
        {
            // The matches are copied with ToArray before removal, because removing from
            // trustedSites while enumerating a query over it would throw. Urls compare by ordinal
            // string equality. Example: [inherited a, own a, inherited b] becomes [own a,
            // inherited b]. Two inherited entries with the same Url and no own entry are both
            // kept.
            foreach (var inheritedSite in trustedSites.Where(o => o.IsInherited && trustedSites.Any(o1 => !o1.IsInherited && o1.Url == o.Url)).ToArray())
            {
                trustedSites.Remove(inheritedSite);
            }
        }

        // Stays null when the workspace id setting is missing or not an integer, which turns Log
        // Analytics integration off in the result.
        AzureLogAnalyticsWorkspace logAnalyticsWorkspace = null;
        if (int.TryParse(settings[WinAgentSettingsKey.LogAnalyticsWorkspaceId].StringValue, out var workspaceId))
        {
            // A null result from GetAzureLogAnalyticsWorkspaceIfPolicyEnabled is cached as well,
            // and TryGetValue reports a stored null as a hit. An unavailable workspace is
            // therefore not requested again until the five-minute entry expires.
            if (!_agentHotPathCache.TryGetValue($"agent_la_workspace_{workspaceId}", out logAnalyticsWorkspace))
            {
                logAnalyticsWorkspace = GetAzureLogAnalyticsWorkspaceIfPolicyEnabled(workspaceId);
                _agentHotPathCache.Set($"agent_la_workspace_{workspaceId}", logAnalyticsWorkspace, TimeSpan.FromMinutes(5));
            }
        }

        // Nullable: a missing setting stays null and ends up false through the ?? default on
        // IntuneAutoEnrollDevice.
        var intuneAutoEnroll = settings[WinAgentSettingsKey.IntuneAutoEnrollDevice].BoolValue;
        // Lazy makes GetDeviceLite run at most once per call, even though many steps below read
        // the device. With no guid and no preloaded device, its value is null. The
        // CloudFoldersEnabled initializer reads it unconditionally, so the lookup always happens
        // when a guid is given and no device was preloaded.
        var lazyDevice = new Lazy<DeviceInfoLite>(() => preloadedDevice ?? (deviceGuid != null ? GetDeviceLite(deviceGuid.Value) : null));
        // Device-based narrowing of auto-enrollment applies only when a guid is given. With only
        // itemId, the template value passes through unchanged.
        if (intuneAutoEnroll == true && deviceGuid != null)
        {
            if (lazyDevice.Value == null)
            {
                // A guid that matches no device is treated as a caller error here, rather than
                // silently disabling auto-enrollment.
                throw new ArgumentException($"Device not found by guid {deviceGuid}.");
            }

            // A device already joined to Intune is not told to auto-enroll again.
            if (lazyDevice.Value.IsJoinedToIntune)
            {
                intuneAutoEnroll = false;
            }

            // The setting is a comma-separated list of location ids. Empty pieces are dropped, but
            // a non-numeric piece makes int.Parse throw a FormatException. Example: "3,,7" yields
            // [3, 7].
            var locations = settings[WinAgentSettingsKey.IntuneAutoEnrollDeviceLocations].StringValue?
                .Split(",", StringSplitOptions.RemoveEmptyEntries)
                ?.Select(int.Parse)
                .ToArray();
            if (locations != null && locations.Length > 0)
            {
                // A device without a location is compared as 0, so with a non-empty list it is
                // excluded unless 0 is listed. Example: with locations [3, 7], device location 5
                // turns auto-enrollment off and location 7 keeps it on. An empty or missing list
                // places no restriction.
                if (Array.IndexOf(locations, lazyDevice.Value?.OrganizationLocationId ?? 0) == -1)
                {
                    intuneAutoEnroll = false;
                }
            }
        }

        // Both stay null unless the effective mode is Wsus and target grouping is enabled.
        string wsusServerTargetGroup = null;
        string wsusServerCertSerialNumber = null;

        //health data preparation
        var automaticHealthModeSetting = settings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();
        // mode starts as the template value and is replaced only for cloud-managed values. The
        // readiness fields start as NotEvaluated and None, so non-cloud templates send those
        // values.
        var mode = automaticHealthModeSetting;
        var resolverUnknownReadiness = CloudUpdateReadiness.NotEvaluated;
        var resolverUnknownReadinessReasons = CloudUpdateReadinessReasons.None;
        CloudUpdateSettings cloudUpdateSettingsToDispatch = null;
        if (CloudUpdateModeResolver.IsCloudManaged(automaticHealthModeSetting))
        {
            // Readiness comes from the device record; without one, it counts as NotEvaluated with
            // no reasons.
            resolverUnknownReadiness = lazyDevice.Value?.CloudUpdateReadiness ?? CloudUpdateReadiness.NotEvaluated;
            resolverUnknownReadinessReasons = lazyDevice.Value?.CloudUpdateReadinessReasons ?? CloudUpdateReadinessReasons.None;
            cloudUpdateSettingsToDispatch = settings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>();
            // The resolver maps the template mode, the device readiness and a fallback mode to the
            // mode the agent should use. When no CloudUpdateSettings are stored, Wsus is passed as
            // the fallback.
            mode = CloudUpdateModeResolver.GetEffectiveMode(
                automaticHealthModeSetting,
                resolverUnknownReadiness,
                cloudUpdateSettingsToDispatch?.FallbackMode ?? CloudUpdateFallbackModeEnum.Wsus);
        }

        //Automatic health enabled?
        var axcrAutomaticHealthEnabled = mode == CloudUpdateModeEnum.Wsus;
        // WSUS counts as enabled only when the effective mode, not the template mode, is Wsus. A
        // cloud-managed template that resolves to Wsus therefore still gets target group data.
        if (axcrAutomaticHealthEnabled)
        {
            if (settings[WinAgentSettingsKey.WsusServerTargetGroupEnabled].BoolValue == true)
            {
                // The device is consulted only when both settings.ItemId and itemId are null, and
                // the throw is reached only if there is also no device record.
                var targetGroupItemId = settings.ItemId ?? itemId ?? (lazyDevice.Value ?? throw new Exception(
                    $"OrgItemId cannot be determined (settings.Id: {settings.Id}, deviceGuid: {deviceGuid}).")).ItemId;
                var targetGroupCacheKey = $"agent_wsus_targetgroup_{targetGroupItemId}";
                // The cached tuple pairs the organization name with the WSUS certificate serial
                // for five minutes. A missing organization throws, and nothing is cached for it.
                if (!_agentHotPathCache.TryGetValue(targetGroupCacheKey, out (string OrgName, string WsusCertSerial) tgData))
                {
                    var organization = _organizationController.Value.GetOrganization(targetGroupItemId)
                        ?? throw new Exception($"Organization not found by itemId {targetGroupItemId}.");
                    // The first Wsus service id in the organization's package is used.
                    // FirstOrDefault yields 0 when there is none, which the > 0 test treats as no
                    // WSUS service, leaving the serial null.
                    var wsusProxyServiceId = _dataProvider.GetAllPackageServiceIdDynamic(
                            organization.PackageId, "Wsus")
                        .FirstOrDefault();
                    var wsusCertSerial = wsusProxyServiceId > 0
                        ? _serverController.Value.GetServiceSettings(wsusProxyServiceId)?["CertificateSerialNumber"]
                        : null;
                    tgData = (organization.Name, wsusCertSerial);
                    _agentHotPathCache.Set(targetGroupCacheKey, tgData,
                        TimeSpan.FromMinutes(5));
                }
                // The group name is computed on every call from the cached organization name and
                // settings.Name; only the organization and service lookups are cached.
                wsusServerTargetGroup = GetWsusComputerGroupName(tgData.OrgName, settings.Name);
                wsusServerCertSerialNumber = tgData.WsusCertSerial;
            }
        }

        //deviceOrgSettings
        var deviceLorgSettings = GetDeviceOrgSettings(lazyDevice, itemId);

        //windows rdp trusted publisher thumbprints
        string trustedTsPublisherThumbprintsSetting = null;
        // Same fallback order as the drive mapping key, but the last resort is the lazily loaded
        // device. With no id found, the thumbprints stay null.
        var targetItemId = settings.ItemId ?? itemId ?? lazyDevice.Value?.ItemId;
        if (targetItemId != null)
        {
            var thumbprintsCacheKey = $"rds_trusted_rdp_thumbprints_{targetItemId.Value}";
            // The thumbprint string is cached per organization even when no organization or RDS
            // service is found, so that null result is also reused for five minutes.
            if (!_agentHotPathCache.TryGetValue(thumbprintsCacheKey, out trustedTsPublisherThumbprintsSetting))
            {
                var org = _organizationController.Value.GetOrganization(targetItemId.Value);
                if (org != null)
                {
                    // Only the first RDS service in the organization's package is consulted, and
                    // only its RemoteAppTrustedRdpPublisherThumbprints value is read.
                    var rdsServiceId = _dataProvider.GetAllPackageServiceIdDynamic(
                        org.PackageId, "RDS").FirstOrDefault();
                    if (rdsServiceId > 0)
                    {
                        var rdsSettings = _serverController.Value.GetServiceSettings(rdsServiceId);
                        trustedTsPublisherThumbprintsSetting = rdsSettings?["RemoteAppTrustedRdpPublisherThumbprints"];
                    }
                }

                _agentHotPathCache.Set(thumbprintsCacheKey, trustedTsPublisherThumbprintsSetting,
                    TimeSpan.FromMinutes(5));
            }
        }

        // Missing diagnostics settings fall back to DiagnosticsSettings.Default, so the
        // Diagnostics fields below read their values without null checks.
        var diagnosticsSettings = settings[WinAgentSettingsKey.DiagnosticsSettings]
            .Get<DiagnosticsSettings>() ?? DiagnosticsSettings.Default;

        // A Bool or Int setting read with ?? default becomes false or 0 when unset. Fields
        // assigned without it, such as SetupO365 and the power management timeouts, keep null, so
        // unset stays distinct from zero or false. String settings pass through as null unless a
        // key DefaultValue is supplied. TelemetryBatchSize is parsed out of the IoT Hub connection
        // string setting. DexEventSettings falls back to its Default when the stored value is
        // missing or has null Rules.
        var settingsDto = new OrganizationDeviceSettings
        {
            AutomaticallyDetectSettings = settings[WinAgentSettingsKey.AutomaticallyDetectSettings].BoolValue ?? default,
            AutoUpdateEnabled = settings[WinAgentSettingsKey.AutoUpdate].BoolValue ?? default,
            DriveMappingEnabled = settings[WinAgentSettingsKey.DriveMapping].BoolValue ?? default,
            MaxUploadSize = settings[WinAgentSettingsKey.MaxUploadSize].IntValue ?? default,
            UploadTimeout = settings[WinAgentSettingsKey.UploadTimeout].IntValue ?? default,
            RemoteAppFolderEnabled = settings[WinAgentSettingsKey.RemoteAppFolder].BoolValue ?? default,
            RemoteAppFolderName = settings[WinAgentSettingsKey.RemoteAppFolderName].StringValue,
            RemoteAppTrustedRdpPublisherThumbprints = trustedTsPublisherThumbprintsSetting,
            CloudUpdateMode = mode,
            CloudUpdateTemplateMode = automaticHealthModeSetting,
            CloudUpdateReadiness = resolverUnknownReadiness,
            CloudUpdateReadinessReasons = resolverUnknownReadinessReasons,
            CloudUpdateSettings = cloudUpdateSettingsToDispatch,
            WsusServerEnabled = axcrAutomaticHealthEnabled,
            WsusServerUrl = settings[WinAgentSettingsKey.WsusServerUrl].StringValue,
            WsusServerTargetGroup = wsusServerTargetGroup,
            WsusServerCertSerialNumber = wsusServerCertSerialNumber,
            ScreenConnectIntegrationEnabled = settings[WinAgentSettingsKey.ScreenConnectIntegration].BoolValue ?? default,
            LowSpaceAlert = settings[WinAgentSettingsKey.LowSpaceAlert].IntValue ?? default,
            NumberOfDaysBeforeOrphaned = settings[WinAgentSettingsKey.NumberOfDaysBeforeOrphaned].IntValue ?? default,
            LogAnalyticsIntegrationEnabled = logAnalyticsWorkspace != null,
            LogAnalyticsUrl32 = settings[WinAgentSettingsKey.LogAnalyticsUrl32].StringValue,
            LogAnalyticsUrl64 = settings[WinAgentSettingsKey.LogAnalyticsUrl64].StringValue,
            LogAnalyticsDependencyUrl = settings[WinAgentSettingsKey.LogAnalyticsDependencyUrl].StringValue,
            LogAnalyticsRulesUrl = settings[WinAgentSettingsKey.LogAnalyticsRulesUrl].StringValue,
            AzureMonitorUrl = settings[WinAgentSettingsKey.AzureMonitorUrl].StringValue,
            LogAnalyticsWorkspaceId = logAnalyticsWorkspace?.WorkspaceId,
            LogAnalyticsPrimaryKey = logAnalyticsWorkspace?.PrimaryKey,
            TSPrinterUrl = settings[WinAgentSettingsKey.TsPrinterUrl].StringValue,
            TSScanUrl = settings[WinAgentSettingsKey.TsScanUrl].StringValue,
            TsPrintEnabled = settings[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? default,
            TsScanEnabled = settings[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? default,
            SetupO365 = settings[WinAgentSettingsKey.SetupO365].BoolValue,
            SetupO365Url = settings[WinAgentSettingsKey.SetupO365Url].StringValue ?? WinAgentSettingsKey.SetupO365Url.DefaultValue,
            TrustedSites = trustedSites?.ToArray() ?? [],
            DriveMappingProvider = driveMappings,
            WarrantyInfoEnabled = settings[WinAgentSettingsKey.WarrantyInfoEnabled].BoolValue ?? default,
            WarrantyInfoHpApiUrl = settings[WinAgentSettingsKey.WarrantyInfoHpApiUrl].StringValue ?? WinAgentSettingsKey.WarrantyInfoHpApiUrl.DefaultValue,
            WarrantyInfoHpApiKey = settings[WinAgentSettingsKey.WarrantyInfoHpApiKey].StringValue,
            WarrantyInfoHpApiSecret = settings[WinAgentSettingsKey.WarrantyInfoHpApiSecret].StringValue,
            GeolocationEnabled = settings[WinAgentSettingsKey.GeolocationEnabled].BoolValue ?? default,
            AzureInfoProtectionEnabled = settings[WinAgentSettingsKey.PurviewInfoProtectionEnabled].BoolValue ?? default,
            AzureInfoProtectionUrl = "https://download.microsoft.com/download/4/9/1/491251F7-46BA-46EC-B2B5-099155DD3C27/AzInfoProtection_UL.exe",
            PurviewInfoProtectionEnabled = settings[WinAgentSettingsKey.PurviewInfoProtectionEnabled].BoolValue ?? default,
            PurviewInfoProtectionUrl = settings[WinAgentSettingsKey.PurviewInfoProtectionUrl].StringValue,
            TelemetryEnabled = settings[WinAgentSettingsKey.TelemetryEnabled].BoolValue ?? default,
            TelemetryBatchSize = IoTConnectionString.Parse(settings[WinAgentSettingsKey.AzureIoTHub].StringValue).TelemetryBatchSize,
            MicrosoftTeamsEnabled = settings[WinAgentSettingsKey.MicrosoftTeamsEnabled].BoolValue ?? default,
            MicrosoftTeamsUrl = settings[WinAgentSettingsKey.MicrosoftTeamsUrl].StringValue,
            MicrosoftTeamsUrlX64 = settings[WinAgentSettingsKey.MicrosoftTeamsUrlX64].StringValue,
            MicrosoftTeamsNewUrl = settings[WinAgentSettingsKey.MicrosoftTeamsNewUrl].StringValue,
            GoogleChromeEnabled = settings[WinAgentSettingsKey.GoogleChromeEnabled].BoolValue ?? default,
            GoogleChromeUrl = settings[WinAgentSettingsKey.GoogleChromeUrl].StringValue,
            AcrobatReaderEnabled = settings[WinAgentSettingsKey.AcrobatReaderEnabled].BoolValue ?? default,
            AcrobatReaderUrl = settings[WinAgentSettingsKey.AcrobatReaderUrl].StringValue,

            WindowsUpdateSettings = settings[WinAgentSettingsKey.WindowsUpdateSettings]
                .Get<WindowsUpdateSettings>(),

            InternetZoneSettings = settings[WinAgentSettingsKey.InternetZoneSettings]
                .Get<InternetZoneSettings>(),

            CleanupSettings = settings[WinAgentSettingsKey.CleanupSettings]
                .Get<CleanupSettings>(),

            WingetSettings = settings[WinAgentSettingsKey.WingetSettings]
                .Get<WingetSettings>(),

            FirewallSettings = settings[WinAgentSettingsKey.FirewallSettings]
                .Get<FirewallSettings>(),

            EnrollMicrosoftAutopilot = settings[WinAgentSettingsKey.EnrollMicrosoftAutopilot].BoolValue ?? default,
            CollectBitlockerKeys = settings[WinAgentSettingsKey.CollectBitlockerKeys].BoolValue ?? default,

            IntuneSettings = settings[WinAgentSettingsKey.IntuneSettings]
                .Get<DeviceIntuneSettings>(),

            ScreenSaverEnabled = settings[WinAgentSettingsKey.ScreenSaver].BoolValue ?? default,
            ScreenSaverIsSecureEnabled = settings[WinAgentSettingsKey.ScreenSaver].BoolValue ?? default,
            ScreenSaverTimeOutEnabled = settings[WinAgentSettingsKey.ScreenSaver].BoolValue ?? default,
            ScreenSaver = (ScreenSaver)(settings[WinAgentSettingsKey.UsedScreenSaver].IntValue ?? default),
            ScreenSaverIsSecure = settings[WinAgentSettingsKey.ScreenSaverIsSecure].BoolValue ?? default,
            ScreenSaverTimeOut = settings[WinAgentSettingsKey.ScreenSaveTimeOut].IntValue ?? default,
            PowerManagementSleepTimeoutEnabled = settings[WinAgentSettingsKey.PowerManagementEnabled].BoolValue ?? default,
            PowerManagementSleepTimeoutDCPowerEnabled = settings[WinAgentSettingsKey.PowerManagementEnabled].BoolValue ?? default,
            PowerManagementDisplayTimeoutEnabled = settings[WinAgentSettingsKey.PowerManagementEnabled].BoolValue ?? default,
            PowerManagementDisplayTimeoutDCPowerEnabled = settings[WinAgentSettingsKey.PowerManagementEnabled].BoolValue ?? default,
            PowerManagementSleepTimeout = settings[WinAgentSettingsKey.PowerManagementSleepTimeout].IntValue,
            PowerManagementSleepTimeoutDCPower = settings[WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower].IntValue,
            PowerManagementDisplayTimeout = settings[WinAgentSettingsKey.PowerManagementDisplayTimeout].IntValue,
            PowerManagementDisplayTimeoutDCPower = settings[WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower].IntValue,
            MimecastForOutlookEnabled = settings[WinAgentSettingsKey.MimecastForOutlookEnabled].BoolValue ?? default,
            MimecastForOutlookUrl = settings[WinAgentSettingsKey.MimecastForOutlookUrl].StringValue,
            MimecastForOutlookUrlX64 = settings[WinAgentSettingsKey.MimecastForOutlookUrlX64].StringValue,
            IntuneAutoEnrollDevice = intuneAutoEnroll ?? default,

            WindowsPatchManagement = settings[WinAgentSettingsKey.WindowsPatchManagement]
                .Get<WindowsPatchManagement>(),

            SecurityHardening = GetSecurityHardeningSettings(settings),

            MicrosoftDefenderEnabled = settings[WinAgentSettingsKey.MicrosoftDefenderEnabled].BoolValue ?? default,
            MicrosoftDefenderDeployEnabled = settings[WinAgentSettingsKey.MicrosoftDefenderDeployEnabled].BoolValue ?? default,
            MicrosoftDefenderDeployKey = settings[WinAgentSettingsKey.MicrosoftDefenderDeployKey].StringValue,
            MicrosoftDefenderAllowSampleCollections = settings[WinAgentSettingsKey.MicrosoftDefenderAllowSampleCollections].BoolValue ?? default,
            PhishAlertOutlookPluginEnabled = settings[WinAgentSettingsKey.PhishAlertOutlookPluginEnabled].BoolValue ?? default,
            PhishAlertOutlookPluginUrl = settings[WinAgentSettingsKey.PhishAlertOutlookPluginUrl].StringValue,
            PhishAlertOutlookPluginLicenseKey = settings[WinAgentSettingsKey.PhishAlertOutlookPluginLicenseKey].StringValue,
            AgentPackage = settings[WinAgentSettingsKey.AgentPackage].StringValue,
            DeviceLocalAdminEnabled = settings[WinAgentSettingsKey.DeviceLocalAdminEnabled].BoolValue ?? default,
            DeviceLocalAdmin = settings[WinAgentSettingsKey.DeviceLocalAdmin].StringValue,
            AutoRotateLocalAdminPassword = settings[WinAgentSettingsKey.AutoRotateLocalAdminPassword].BoolValue ?? default,
            AutoRotateLocalAdminPasswordInterval = settings[WinAgentSettingsKey.AutoRotateLocalAdminPasswordInterval].IntValue ?? default,
            CloudFoldersEnabled = CheckCloudFoldersQuota(lazyDevice.Value),
            OrgMigrationModeEnabled = deviceLorgSettings?.OrgMigrationModeEnabled ?? false,
            EntraTenantId = GetMigrationDestinationTenantId(deviceLorgSettings, lazyDevice.Value),
            OrgMigrationT2TExcludedAntiviruses = deviceLorgSettings?.OrgMigrationT2TExcludedAntiviruses,
            MicrosoftLoginEnabled = _authController.Value.IsExternalLoginEnabled(Base.ExternalLogin.ExternalLoginDest.Portal, TalleRex.EnterpriseServer.Base.Users.ExternalLoginType.Microsoft),
            DexEventSettings = settings[WinAgentSettingsKey.DexEventSettings].Get<DeviceDexEventSettings>() is { Rules: not null } dex ? dex : DeviceDexEventSettings.Default,
            DiagnosticsProbeEndpoints = diagnosticsSettings.ProbeEndpoints,
            DiagnosticsExpectedTlsIssuer = diagnosticsSettings.ExpectedTlsIssuer,
            DiagnosticsClockToleranceSeconds = diagnosticsSettings.ClockToleranceSeconds,
            DiagnosticsProbeTimeoutSeconds = diagnosticsSettings.ProbeTimeoutSeconds,
            DiagnosticsBundleMaxBytes = diagnosticsSettings.BundleMaxBytes,
            DiagnosticsCollectionTimeoutSeconds = diagnosticsSettings.CollectionTimeoutSeconds,
            DiagnosticsEventLogDaysStandard = diagnosticsSettings.EventLogDaysStandard,
            DiagnosticsEventLogDaysFull = diagnosticsSettings.EventLogDaysFull,
            DiagnosticsProcessRingOrganizationMode = diagnosticsSettings.ProcessRing,
            DiagnosticsProcessRingHealthBandThreshold = diagnosticsSettings.ProcessRingHealthBandThreshold,
            DiagnosticsAutoEscalateFull = diagnosticsSettings.AutoEscalateFull,
            DiagnosticsProcessRing = diagnosticsSettings.ProcessRing == ProcessRingMode.On ? ProcessRingMode.On : ProcessRingMode.Off,
            DiagnosticsProcessRingSize = diagnosticsSettings.ProcessRing == ProcessRingMode.On ? 10000 : 0
        };

        // A new object is built on every call. DiagnosticsProcessRing collapses every mode other
        // than On to Off, with a ring size of 10000 for On and 0 otherwise. The settings values
        // themselves reflect the caller's settings, while drive mappings, workspace, WSUS and RDS
        // data can lag by up to five minutes.
        return settingsDto;
    }
}
