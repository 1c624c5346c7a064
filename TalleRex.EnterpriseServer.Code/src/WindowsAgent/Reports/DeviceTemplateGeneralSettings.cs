/*
 * Exposes a fixed set of Windows agent settings keys as read-only properties, each of which
 * returns the WinAgentSettingsKey member with exactly its own name. The class has no fields, so
 * every instance returns the same values and nothing needs initializing. A few properties also
 * carry attributes: DevicesTemplateEnumType attaches a type, and DevicesTemplateSection attaches a
 * text label. Apart from these attributes, the property names and their declaration order are the
 * only information the class holds.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

#nullable disable

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;

public class DeviceTemplateGeneralSettings
{
    public WinAgentSettingsKey AutomaticallyDetectSettings
    {
        get { return WinAgentSettingsKey.AutomaticallyDetectSettings; }
    }

    public WinAgentSettingsKey AutoUpdate
    {
        get { return WinAgentSettingsKey.AutoUpdate; }
    }

    public WinAgentSettingsKey DriveMapping
    {
        get { return WinAgentSettingsKey.DriveMapping; }
    }

    public WinAgentSettingsKey LowSpaceAlert
    {
        get { return WinAgentSettingsKey.LowSpaceAlert; }
    }

    public WinAgentSettingsKey MaxUploadSize
    {
        get { return WinAgentSettingsKey.MaxUploadSize; }
    }

    public WinAgentSettingsKey UploadTimeout
    {
        get { return WinAgentSettingsKey.UploadTimeout; }
    }

    public WinAgentSettingsKey NumberOfDaysBeforeOrphaned
    {
        get { return WinAgentSettingsKey.NumberOfDaysBeforeOrphaned; }
    }

    public WinAgentSettingsKey RemoteAppFolderName
    {
        get { return WinAgentSettingsKey.RemoteAppFolderName; }
    }

    /// <summary>
    /// Tagged with CloudUpdateModeEnum. This is one of three properties in the class that carry a
    /// DevicesTemplateEnumType attribute.
    /// </summary>
    [DevicesTemplateEnumType(typeof(CloudUpdateModeEnum))]
    public WinAgentSettingsKey CloudUpdateMode
    {
        get { return WinAgentSettingsKey.CloudUpdateMode; }
    }


    /// <summary>
    /// WsusServerUrl, WsusServerTargetGroupEnabled and WsusOsForFeatureUpdateGroup are three
    /// separate keys, and none of them carries an attribute.
    /// </summary>
    public WinAgentSettingsKey WsusServerUrl
    {
        get { return WinAgentSettingsKey.WsusServerUrl; }
    }

    public WinAgentSettingsKey WsusServerTargetGroupEnabled
    {
        get { return WinAgentSettingsKey.WsusServerTargetGroupEnabled; }
    }

    public WinAgentSettingsKey WsusOsForFeatureUpdateGroup
    {
        get { return WinAgentSettingsKey.WsusOsForFeatureUpdateGroup; }
    }

    public WinAgentSettingsKey TrustedSites
    {
        get { return WinAgentSettingsKey.TrustedSites; }
    }

    public WinAgentSettingsKey WarrantyInfoEnabled
    {
        get { return WinAgentSettingsKey.WarrantyInfoEnabled; }
    }

    public WinAgentSettingsKey WarrantyInfoHpApiUrl
    {
        get { return WinAgentSettingsKey.WarrantyInfoHpApiUrl; }
    }

    public WinAgentSettingsKey GeolocationEnabled
    {
        get { return WinAgentSettingsKey.GeolocationEnabled; }
    }

    public WinAgentSettingsKey TelemetryEnabled
    {
        get { return WinAgentSettingsKey.TelemetryEnabled; }
    }

    /// <summary>
    /// A plain settings key. The typeof(ScreenSaver) on UsedScreenSaver below names a type, not
    /// this property, because typeof only resolves type names.
    /// </summary>
    public WinAgentSettingsKey ScreenSaver
    {
        get { return WinAgentSettingsKey.ScreenSaver; }
    }

    /// <summary>
    /// The only screen saver key tagged with a type. ScreenSaver, ScreenSaverIsSecure and
    /// ScreenSaveTimeOut carry no attribute.
    /// </summary>
    [DevicesTemplateEnumType(typeof(ScreenSaver))]
    public WinAgentSettingsKey UsedScreenSaver
    {
        get { return WinAgentSettingsKey.UsedScreenSaver; }
    }

    public WinAgentSettingsKey ScreenSaverIsSecure
    {
        get { return WinAgentSettingsKey.ScreenSaverIsSecure; }
    }

    public WinAgentSettingsKey ScreenSaveTimeOut
    {
        get { return WinAgentSettingsKey.ScreenSaveTimeOut; }
    }

    public WinAgentSettingsKey PowerManagementEnabled
    {
        get { return WinAgentSettingsKey.PowerManagementEnabled; }
    }

    public WinAgentSettingsKey PowerManagementSleepTimeout
    {
        get { return WinAgentSettingsKey.PowerManagementSleepTimeout; }
    }

    /// <summary>
    /// Sleep and display timeouts each come as a plain key and a DCPower key, which makes four
    /// power timeout keys in all.
    /// </summary>
    public WinAgentSettingsKey PowerManagementSleepTimeoutDCPower
    {
        get { return WinAgentSettingsKey.PowerManagementSleepTimeoutDCPower; }
    }

    public WinAgentSettingsKey PowerManagementDisplayTimeout
    {
        get { return WinAgentSettingsKey.PowerManagementDisplayTimeout; }
    }

    public WinAgentSettingsKey PowerManagementDisplayTimeoutDCPower
    {
        get { return WinAgentSettingsKey.PowerManagementDisplayTimeoutDCPower; }
    }
    public WinAgentSettingsKey IntuneDeviceOwnershipEnabled
    {
        get { return WinAgentSettingsKey.IntuneDeviceOwnershipEnabled; }
    }

    /// <summary>
    /// Tagged with DeviceOwnerTypeEnum. IntuneDeviceOwnershipEnabled just above is a separate key
    /// and has no attribute.
    /// </summary>
    [DevicesTemplateEnumType(typeof(DeviceOwnerTypeEnum))]
    public WinAgentSettingsKey IntuneDeviceOwnership
    {
        get { return WinAgentSettingsKey.IntuneDeviceOwnership; }
    }

    public WinAgentSettingsKey IntuneAutoEnrollDevice
    {
        get { return WinAgentSettingsKey.IntuneAutoEnrollDevice; }
    }

    public WinAgentSettingsKey IntuneAutoEnrollDeviceLocations
    {
        get { return WinAgentSettingsKey.IntuneAutoEnrollDeviceLocations; }
    }

    public WinAgentSettingsKey AzureDevicesGroupEnabled
    {
        get { return WinAgentSettingsKey.AzureDevicesGroupEnabled; }
    }

    public WinAgentSettingsKey AzureDevicesGroupId
    {
        get { return WinAgentSettingsKey.AzureDevicesGroupId; }
    }

    public WinAgentSettingsKey WindowsAutopilotProfileId
    {
        get { return WinAgentSettingsKey.WindowsAutopilotProfileId; }
    }

    public WinAgentSettingsKey AgentPackage
    {
        get { return WinAgentSettingsKey.AgentPackage; }
    }

    public WinAgentSettingsKey MicrosoftDefenderEnabled
    {
        get { return WinAgentSettingsKey.MicrosoftDefenderEnabled; }
    }

    public WinAgentSettingsKey MicrosoftDefenderDeployEnabled
    {
        get { return WinAgentSettingsKey.MicrosoftDefenderDeployEnabled; }
    }

    public WinAgentSettingsKey MicrosoftDefenderAllowSampleCollections
    {
        get { return WinAgentSettingsKey.MicrosoftDefenderAllowSampleCollections; }
    }

    /// <summary>
    /// The Local Admin section label is attached to this property only. The three local admin keys
    /// after it carry no attribute of their own.
    /// </summary>
    [DevicesTemplateSection("Local Admin")]
    public WinAgentSettingsKey DeviceLocalAdminEnabled
    {
        get { return WinAgentSettingsKey.DeviceLocalAdminEnabled; }
    }

    public WinAgentSettingsKey DeviceLocalAdmin
    {
        get { return WinAgentSettingsKey.DeviceLocalAdmin; }
    }

    public WinAgentSettingsKey AutoRotateLocalAdminPassword
    {
        get { return WinAgentSettingsKey.AutoRotateLocalAdminPassword; }
    }

    public WinAgentSettingsKey AutoRotateLocalAdminPasswordInterval
    {
        get { return WinAgentSettingsKey.AutoRotateLocalAdminPasswordInterval; }
    }
}
