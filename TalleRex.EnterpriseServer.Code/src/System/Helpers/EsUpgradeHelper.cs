/*
 * Collects the machines and their components that an upgrade report shows, and looks up the latest
 * agent package version. GetServerMachines starts with an entry for the local computer. It then
 * queries every registered server in parallel, with up to three attempts each, and groups servers
 * onto shared machine entries by Guid or SID under one lock. Next it attaches the portal, and
 * finally copies each machine's first component description into PrimaryServerVersion. Servers
 * that fail every attempt become separate error entries. Both version lookups pass the system
 * controller's proxy settings to UpgradeHelper.
 */
using TalleRex.Base.Configuration;
using TalleRex.Base.Defer;
using TalleRex.Base.OS;
using TalleRex.EnterpriseServer.Base.Licensing;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.System.Helpers
{
    public class EsUpgradeHelper
    {
        /// <summary>
        /// Package name used when the configured agent package setting is null or empty.
        /// </summary>
        private const string DESKTOP_AGENT_PACKAGE_NAME = "tallerexdesktopagent20";
        /// <summary>
        /// Resolves the package name from settings, or from the constant above, and asks
        /// UpgradeHelper for its latest version through the configured proxy.
        /// </summary>
        public static string GetLatestAgentVersionNumber(Defer<ISystemController> systemController)
        {
            var packageName = Settings.EnterpriseServer.AgentChocoPackage;
            if (string.IsNullOrEmpty(packageName))
            {
                packageName = DESKTOP_AGENT_PACKAGE_NAME;
            }
            return UpgradeHelper.GetLatestVersionNumber(packageName, systemController.Value.GetProxySettings());
        }

        /// <summary>
        /// Same lookup but for a caller-supplied name, with no fallback when it is empty.
        /// </summary>
        public static string GetLatestAgentVersionNumber(Defer<ISystemController> systemController, string packageName)
        {
            return UpgradeHelper.GetLatestVersionNumber(packageName, systemController.Value.GetProxySettings());
        }

        /// <summary>
        /// The result lists the local machine first, then server entries in whatever order the
        /// parallel bodies finish, then an Azure portal if one is given. suppressRetryLog hides the
        /// per-attempt messages and the final warning for 503-style failures.
        /// </summary>
        public static ServerMachine[] GetServerMachines(ServerMachine portal, Defer<IServerController> serverController, ITaskManager taskManager, bool suppressRetryLog = false)
        {
            var resultMachines = new List<ServerMachine>();

            // The local entry uses PrimaryServerId 0 and this computer's SID and Guid, so servers
            // reporting the same identity are merged into it rather than listed separately.
            var localMachine = new ServerMachine
            {
                PrimaryServerId = 0,
                SID = LicenseManager.GetComputerSid(),
                Guid = LicenseManager.GetComputerGuid(),
                IsAzure = AzureDeploy.Instance.IsAzure()
            };
            // As the first component, its description becomes the machine's PrimaryServerVersion
            // unless a portal component is later inserted ahead of it.
            localMachine.Components.Add(new ServerComponent
            {
                Name = "Enterprise Server",
                Description = Server.ShortVersion,
                IsAzure = localMachine.IsAzure
            });

            resultMachines.Add(localMachine);

            // resultMachines is a plain List shared by all parallel bodies, so every read and
            // write of it inside the loop happens under this lock.
            object lockObject = new object();

            Parallel.ForEach(serverController.Value.GetServers(), dbServer =>
                {

                    // An exception from the SID, version or free-space calls moves straight to the
                    // next attempt with no delay; a successful pass breaks out of the loop.
                    for (var attempt = 1; attempt <= 3; attempt++)
                    {
                        try
                        {
                            if (!suppressRetryLog)
                            {
                                taskManager.Write($"Server {dbServer.ServerName}, attempt {attempt}");
                            }
                            var sid = serverController.Value.GetServerSID(dbServer.ServerId);
                            if (!suppressRetryLog)
                            {
                                taskManager.Write($"Server {dbServer.ServerName}, attempt {attempt}, SID - {sid}");
                            }
                            var version = serverController.Value.GetServerVersion(dbServer.ServerId);
                            var isAzure = false;
                            var serverFreeSpacePercents = serverController.Value.GetServerFreeSpacePercents(dbServer.ServerId);

                            // A failure here leaves isAzure false and does not use up an attempt.
                            try
                            {
                                isAzure = serverController.Value.IsAzure(dbServer.ServerId);
                            }
                            catch (Exception ex)
                            {
                                taskManager.WriteWarning($"Can't get IsAzure for {dbServer.ServerName} (Id: {dbServer.ServerId}). Probably it's an old server. Error: {ex.Message} {ex.StackTrace}");
                            }

                            Guid? guid;
                            // A failure leaves guid null, which makes the matching below fall back
                            // to SID.
                            try
                            {
                                guid = serverController.Value.GetServerGuid(dbServer.ServerId);
                            }
                            catch (Exception ex)
                            {
                                taskManager.WriteWarning($"Can't get GetServerGuid for {dbServer.ServerName} (Id: {dbServer.ServerId}). Error: {ex.Message} {ex.StackTrace}");
                                guid = null;
                            }

                            lock (lockObject)
                            {
                                // Only non-Azure entries are candidates, and a null or empty Guid
                                // switches matching to SID. For example, two servers on one host
                                // reporting the same Guid share one entry with two components, and
                                // the first one added sets PrimaryServerId.
                                var machine = guid.HasValue && guid != Guid.Empty
                                    ? resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.Guid == guid)
                                    : resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.SID == sid);

                                if (machine == null)
                                {
                                    machine = new ServerMachine
                                    {
                                        SID = sid,
                                        PrimaryServerId = dbServer.ServerId,
                                        Guid = guid,
                                        IsAzure = isAzure,

                                    };

                                    resultMachines.Add(machine);
                                }

                                // Each server merged into an entry overwrites this value, so the
                                // last one processed wins.
                                machine.ServerFreeSpacePercents = serverFreeSpacePercents;
                                machine.Components.Add(new ServerComponent
                                {
                                    Id = dbServer.ServerId,
                                    Name = dbServer.ServerName,
                                    Description = Server.ToShortVersion(version),
                                    Url = dbServer.ServerUrl,
                                    IsAzure = isAzure
                                });
                            }

                            break;
                        }
                        catch (Exception ex)
                        {
                            if (!suppressRetryLog)
                            {
                                taskManager.WriteWarning($"Server {dbServer.ServerName}, attempt {attempt}, error");
                            }

                            // An error entry is added only after the third failure; earlier
                            // failures only log and retry.
                            if (attempt >= 3)
                            {
                                // The final warning is skipped only when logging is suppressed and
                                // the message mentions 503 or Service Unavailable.
                                var isServiceUnavailable = ex.Message.Contains("503") || ex.Message.Contains("Service Unavailable");
                                if (!suppressRetryLog || !isServiceUnavailable)
                                {
                                    taskManager.WriteWarning($"Server {dbServer.ServerName}, attempt {attempt}, ex: {ex.Message};");
                                }

                                lock (lockObject)
                                {
                                    // Every failed server gets its own entry flagged
                                    // UpdateUnavailable. Error joins the messages and stack traces
                                    // of the inner-inner exception, the inner exception and the
                                    // outer exception, separated by "|".
                                    var machine = new ServerMachine
                                    {
                                        SID = "Exception",
                                        PrimaryServerId = dbServer.ServerId,
                                        Error = $"{ex.InnerException?.InnerException?.Message}|{ex.InnerException?.InnerException?.StackTrace}|{ex.InnerException?.Message}|{ex.InnerException?.StackTrace}|{ex.Message}{ex.StackTrace}",
                                        UpdateUnavailable = true,
                                        Guid = Guid.Empty,
                                    };

                                    machine.Components.Add(new ServerComponent()
                                    {
                                        Id = dbServer.ServerId,
                                        Name = dbServer.ServerName,
                                        Description = "update/repair server to receive updates"
                                    });

                                    resultMachines.Add(machine);
                                }
                            }
                        }
                    }
                }
            );

            // An Azure portal is appended as its own machine. A non-Azure portal's component is
            // put at the front of the matching machine's list, and the portal is dropped if
            // nothing matches.
            if (portal != null)
            {
                if (portal.IsAzure)
                {
                    resultMachines.Add(portal);
                }
                else
                {
                    // Here any Guid value, Guid.Empty included, selects Guid matching; SID is used
                    // only when the portal has no Guid. Single() throws unless the portal has
                    // exactly one component.
                    var portalMachine = (portal.Guid.HasValue ?
                        resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.Guid == portal.Guid)
                            : resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.SID == portal.SID));
                    portalMachine?.Components.Insert(0, portal.Components.Single());
                }
            }

            foreach(var result in resultMachines)
            {
                // Each entry built above has at least one component, so First() finds one; after a
                // portal insert it is the portal's description.
                result.PrimaryServerVersion = result.Components.First().Description;
            }

            return resultMachines.ToArray();
        }
    }
}
