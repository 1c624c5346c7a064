/*
 * Exposes server settings as static properties. The data provider and web-applications path come
 * from Settings.Server, the request timeout is fixed at 300 seconds, and the backups path is read
 * on demand from the BackupSettings system settings.
 */
using TalleRex.Base.Configuration;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.System;

namespace TalleRex.EnterpriseServer.Code.Common;

public class ConfigSettings
{
    public static string DataProviderType => Settings.Server.DataProvider;

    public static string WebApplicationsPath => Settings.Server.WebApplicationsPath;

    public static TimeSpan ServerRequestTimeout => TimeSpan.FromSeconds(300);

    public static string BackupsPath(Defer<ISystemController> systemController) =>
        systemController.Value.GetSystemSettingsInternal("BackupSettings", false)["BackupsPath"];
}
