/*
 * Pushes per-organization autopilot settings to every WSUS service and stores one value each
 * service may return. SyncAutopilotComputerGroups reads the services in the Wsus group, then for
 * each one gathers the organizations whose packages use that service and that have item-bound
 * agent settings, grouped by organization name. GetWsusAutopilotOrgSettings turns each group into
 * computer-group entries, with device names only where a target group is set. The request goes
 * through a proxy bound to that service, and a returned Purview URL is staged by
 * UpdateRootSettingsValue before SaveChanges. Each service has its own try block, so one failure
 * does not stop the rest.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;

using Microsoft.EntityFrameworkCore;

using System.Data;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using static Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;

namespace TalleRex.EnterpriseServer.Code.Wsus
{
    public class WsusController : IWsusController
    {
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ICryptoController _cryptoController;
        private readonly IWindowsAgentService _windowsAgentService;

        public WsusController(ApiEnviromentHelper apiEnviromentHelper, Defer<IServerController> serverController, ITaskManager taskManager, Defer<IWindowsAgentController> windowsAgentController, IDbContextFactory dbContextFactory, ICryptoController cryptoController, IWindowsAgentService windowsAgentService)
        {
            _apiEnviromentHelper = apiEnviromentHelper;
            _serverController = serverController;
            _taskManager = taskManager;
            _windowsAgentController = windowsAgentController;
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
            _windowsAgentService = windowsAgentService;
        }

        public void SyncAutopilotComputerGroups()
        {
            // Every Write and WriteError below happens while the disposable from StartTask is
            // held, and it is disposed on every exit, including the early return.
            using (_taskManager.StartTask("WSUS", "SyncAutopilocComputerGroups"))
            {
                try
                {
                    var services = _serverController.Value.GetRawServicesByGroupName("Wsus");

                    // A result with no tables and a first table with no rows are handled the same
                    // way: an error is logged and nothing is synced.
                    if (services.Tables.Count == 0 || services.Tables[0].Rows.Count == 0)
                    {
                        _taskManager.WriteError("Can't find service by ResourceGroup Wsus");

                        return;
                    }

                    // The cast expects an int in ServiceId; any other value throws here and lands
                    // in the outer catch, which ends the run before any service is processed.
                    var orgs = services.Tables[0].Rows.Cast<DataRow>().Select(x => (int)x["ServiceId"]).ToArray();

                    // This one context serves every service in the loop, so anything staged but
                    // not saved for one service stays tracked and is written by a later service's
                    // SaveChanges.
                    using var dbContext = _dbContextFactory.Create();

                    // Only composed here, not run: it pairs each Organization item with every
                    // service ID listed for its package.
                    var query = dbContext.ServiceItems
                        .Include(x => x.ItemType).Where(x => x.ItemType.DisplayName == "Organization")
                        .Join(dbContext.PackageServicesView, x => x.PackageID, x => x.PackageID, (a, b) => new { a.ItemID, b.ServiceID });

                    foreach (int serviceId in orgs)
                    {
                        try
                        {
                            _taskManager.Write($"Starting by ServiceId = {serviceId}");

                            var query2 = query.Where(x => x.ServiceID == serviceId);

                            // ToArray runs the SQL, keeping only settings bound to an organization
                            // of this service; GroupBy then runs in memory, keyed by the item's
                            // name.
                            var autopilotOrgs = dbContext.WinAgentSettings.Where(x => x.ItemId != null).Include(x => x.Item).Join(query2, x => x.ItemId, x => x.ItemID, (a, _) => a).ToArray().GroupBy(x => x.Item.ItemName);

                            var wsusOrgs = new List<WsusAutopilotOrg>();

                            foreach (var org in autopilotOrgs)
                            {
                                var wsusOrg = new WsusAutopilotOrg()
                                {
                                    Name = _windowsAgentController.Value.GetWsusComputerGroupName(org.Key)
                                };

                                var settings = GetWsusAutopilotOrgSettings(org);

                                wsusOrg.Settings = settings.ToArray();

                                wsusOrgs.Add(wsusOrg);
                            }

                            var groups = new WsusAutopilotComputerGroups()
                            {
                                Orgs = wsusOrgs.ToArray()
                            };

                            // A new proxy is made for each service, and Init must run before the
                            // call so the request goes to serviceId.
                            var proxy = new WsusProxy();

                            ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);

                            var result = proxy.SyncAutopilotComputerGroups(groups);

                            // A null or empty URL leaves the root settings untouched.
                            if (!string.IsNullOrEmpty(result.PurviewInfoProtectionUrl))
                            {
                                UpdateRootSettingsValue(dbContext, WinAgentSettingsKey.PurviewInfoProtectionUrl, result.PurviewInfoProtectionUrl);
                            }

                            dbContext.SaveChanges();

                            _taskManager.Write(result.Log, null, false, "ExternalLog:");

                            _taskManager.Write($"Finished (ServiceId = {serviceId})");
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Replaces the value for one key in every root settings row (no item), and stores it
        /// encrypted. (WinAgentSettingsType, TalleRex.EnterpriseServer.Base and TalleRex.CoreEnterpriseServer, and TalleRex.EnterpriseServer.DataBase's migrations name no Managed
        /// settings type, so no root row is passed over.) The change is only staged here; the caller's
        /// SaveChanges writes it. First() throws if the key row is absent, which lands in the
        /// per-service catch and skips that service.
        /// </summary>
        private void UpdateRootSettingsValue(EnterpriseServerContext dbContext, WinAgentSettingsKey key, string value)
        {
            int keyId = dbContext.WinAgentSettingsKeys.Where(x => x.Name == key.Name).Select(x => x.Id).First();

            // Root rows are those with no item; if there are none, the loop adds nothing and no
            // error is raised.
            int[] settIds = dbContext.WinAgentSettings.Where(x => x.ItemId == null).Select(x => x.Id).ToArray();

            foreach (int settId in settIds)
            {
                // Removing every existing row for this setting and key before the add leaves
                // exactly one value row per root setting.
                foreach (var setting in dbContext.WinAgentSettingsValues.Where(x => x.SettingId == settId && x.KeyId == keyId).ToArray())
                {
                    dbContext.WinAgentSettingsValues.Remove(setting);
                }

                dbContext.WinAgentSettingsValues.Add(new WinAgentSettingsValuesEntity()
                {
                    KeyId = keyId,
                    SettingId = settId,
                    Value = _cryptoController.EncryptBigData(value)
                });
            }
        }

        /// <summary>
        /// Builds one entry per setting in the group, using a separate short-lived context for the
        /// device lookup rather than the caller's.
        /// </summary>
        private List<WsusAutopilotOrgSetting> GetWsusAutopilotOrgSettings(IGrouping<string, WinAgentSettingsEntity> org)
        {
            var settings = new List<WsusAutopilotOrgSetting>();

            using (var db = _dbContextFactory.Create())
            {
                foreach (var sett in org)
                {
                    // ItemId.Value cannot be null here, because the caller only groups settings
                    // whose ItemId is set.
                    var wsSett = _windowsAgentController.Value.GetOrganizationDeviceSettingsBySettingId(sett.ItemId.Value, sett.Id);
                    var winAgentSett = _windowsAgentService.GetWinAgentSettingsBySettingId(sett.ItemId.Value, sett.Id);

                    string[] computers = [];

                    // Without a target group, an empty computer list is sent for the setting.
                    if (!string.IsNullOrEmpty(wsSett.WsusServerTargetGroup))
                    {
                        // Since && binds tighter than ||, a live device of the same item matches
                        // when it has no setting and its type equals the setting's type, or when
                        // it is bound to this setting; e.g. for setting Id 7, a device with
                        // SettingId 7 matches, an unbound device of the same type matches, and one
                        // with SettingId 9 does not.
                        computers = db.Device.Where(x => !x.Deleted && (x.ItemID == sett.ItemId && (x.SettingId == null && x.DeviceType == sett.Type || x.SettingId != null && (int)x.SettingId == sett.Id))).Select(x => x.Name).ToArray();
                    }

                    // The OS groups come from the agent settings through
                    // WsusOsForFeatureUpdateGroup and are read as an array of WsusOsGroup.
                    settings.Add(new WsusAutopilotOrgSetting()
                    {
                        Name = _windowsAgentController.Value.GetWsusComputerGroupName(org.Key, sett.Name),
                        InstallAcrobat = wsSett.AcrobatReaderEnabled,
                        InstallPurviewInfoProtection = wsSett.PurviewInfoProtectionEnabled,
                        OsForFeatureUpdateGroup = winAgentSett[WinAgentSettingsKey.WsusOsForFeatureUpdateGroup].Get<WsusOsGroup[]>(),
                        Computers = computers
                    });
                }

            }

            return settings;
        }
    }
}
