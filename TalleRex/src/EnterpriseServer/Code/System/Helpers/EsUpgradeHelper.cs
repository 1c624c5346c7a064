/*
 * Builds the list of machines offered for upgrade. The machine running this code comes first, with
 * an "Enterprise Server" component. Each registered server is then probed in parallel and grouped
 * onto a machine matched by Guid or SID, and an optional portal is merged in last. Probe progress
 * goes to the task log named by the task Guid. A server that still fails after three attempts
 * becomes its own machine that is flagged as unable to update. A separate helper looks up the
 * newest agent package version through the configured proxy.
 */
using TalleRex.CoreBase.Upgrade;
using TalleRex.Core.Settings;
using TalleRex.CoreBase.OS;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.System;
using TalleRex.CoreEnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.System.Helpers
{
	public class EsUpgradeHelper
	{
		public static string GetLatestAgentVersionNumber(Lazy<ISystemController> systemController)
		{
			string packageName = TalleRex.Core.Settings.EnterpriseServer.AgentChocoPackage;
			// A null or empty package setting falls back to the built-in package name.
			if (string.IsNullOrEmpty(packageName))
				packageName = "tallerexdesktopagentbeta";
			return UpgradeHelper.GetLatestVersionNumber(packageName, systemController.Value.GetProxySettings());
		}

		public static ServerMachine[] GetServerMachines(ServerMachine portal, Guid taskGuid, Lazy<IServerController> serverController, Lazy<ITaskManager> taskManager)
		{
			List<ServerMachine> resultMachines = new List<ServerMachine>();
			// The local machine has PrimaryServerId 0 and is always the first entry, with the
			// Enterprise Server version as its first component.
			ServerMachine ESMachine = new ServerMachine
			{
				PrimaryServerId = 0,
				SID = LicenseManager.GetComputerSid(),
				Guid = LicenseManager.GetComputerGuid(),
				IsAzure = AzureDeploy.Instance.IsAzure()
			};
			ESMachine.Components.Add(new ServerComponent
			{
				Name = "Enterprise Server",
				Description = TalleRex.CoreBase.OS.Server.Version.ToString(),
				IsAzure = ESMachine.IsAzure
			});
			resultMachines.Add(ESMachine);

			// Guards resultMachines, which the parallel body searches and appends to from several
			// threads.
			object lockObject = new Object();
			Parallel.ForEach(serverController.Value.GetServers(), (dbServer) =>
			{
				// Up to three attempts per server. The break at the end of the body stops after
				// the first attempt that does not throw, and the catch only continues while i is
				// below 3.
				for (int i = 1; i <= 3; i++)
				{
					try
					{
						taskManager.Value.Write(taskGuid, string.Format("Server {0}, attempt {1}", dbServer.ServerName, i));
						string sid = serverController.Value.GetServerSID(dbServer.ServerId);
						taskManager.Value.Write(taskGuid, string.Format("Server {0}, attempt {1}, SID - {2}", dbServer.ServerName, i, sid));

						string version = serverController.Value.GetServerVersion(dbServer.ServerId);

						// IsAzure and Guid failures are only logged and fall back to false and
						// null, so they never use up a retry. Only SID, version or logging
						// failures do.
						bool serverIsAzure = false;
						try
						{
							serverIsAzure = serverController.Value.IsAzure(dbServer.ServerId);
						}
						catch (Exception e)
						{
							taskManager.Value.WriteWarning(taskGuid, string.Format("Can't get IsAzure for {0} (Id: {1}). Probably it's an old server. Error: {2} {3}", dbServer.ServerName, dbServer.ServerId, e.Message, e.StackTrace));
						}

						Guid? serverGuid;
						try
						{
							serverGuid = serverController.Value.GetServerGuid(dbServer.ServerId);
						}
						catch (Exception e)
						{
							taskManager.Value.WriteWarning(taskGuid, string.Format("Can't get GetServerGuid for {0} (Id: {1}). Error: {2} {3}", dbServer.ServerName, dbServer.ServerId, e.Message, e.StackTrace));
							serverGuid = null;
						}

						lock (lockObject)
						{
							// Azure machines are never matched. A non-empty Guid matches by Guid,
							// otherwise the match is by SID. For example, two servers reporting
							// the same Guid become two components of one machine.
							ServerMachine machine = serverGuid != null && serverGuid != Guid.Empty
									? resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.Guid == serverGuid)
									: resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.SID == sid);
							if (machine == null)
							{
								machine = new ServerMachine
								{
									SID = sid,
									PrimaryServerId = dbServer.ServerId,
									Guid = serverGuid,
									IsAzure = serverIsAzure
								};
								resultMachines.Add(machine);
							}

							machine.Components.Add(new ServerComponent
							{
								Id = dbServer.ServerId,
								Name = dbServer.ServerName,
								Description = version,
								Url = dbServer.ServerUrl,
								IsAzure = serverIsAzure
							});
						}
					}
					catch (Exception ex)
					{
						taskManager.Value.WriteWarning(taskGuid, string.Format("Server {0}, attempt {1}, error", dbServer.ServerName, i));
						if (i < 3)
						{
							continue;
						}
						else
						{
							taskManager.Value.WriteWarning(taskGuid, string.Format("Server {0}, attempt {1}, ex: {2};", dbServer.ServerName, i, ex.Message));

							// After the third failure the server becomes its own machine with SID
							// "Exception" and an empty Guid. Its Error joins the messages and
							// stack traces of the exception and up to two levels of inner
							// exceptions.
							lock (lockObject)
							{
								ServerMachine machine = new ServerMachine
								{
									SID = "Exception",
									PrimaryServerId = dbServer.ServerId,
									Error = (ex.InnerException?.InnerException?.Message + "|" + ex.InnerException?.InnerException?.StackTrace + "|" + ex.InnerException?.Message + "|" + ex.InnerException?.StackTrace) + "|" + ex.Message + ex.StackTrace,
									UpdateUnavailable = true,
									Guid = Guid.Empty
								};
								machine.Components.Add(new ServerComponent
								{
									Id = dbServer.ServerId,
									Name = dbServer.ServerName,
									Description = "update/repair server to receive updates"
								});
								resultMachines.Add(machine);
							}
						}
					}
					break;
				}
			});

			if (portal != null)
			{
				// An Azure portal is added as a separate machine. Otherwise its component goes
				// first on the matching non-Azure machine, or is dropped if none matches. Single
				// throws unless the portal has exactly one component.
				if (portal.IsAzure)
				{
					resultMachines.Add(portal);
				}
				else
				{
					var portalMachine = portal.Guid != null
								? resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.Guid == portal.Guid)
								: resultMachines.Where(m => !m.IsAzure).FirstOrDefault(m => m.SID == portal.SID);

					portalMachine?.Components.Insert(0, portal.Components.Single());
				}
			}

			foreach (ServerMachine machine in resultMachines)
			{
				// Runs after all merging, so a portal component inserted at index 0 supplies its
				// machine's version. Every machine built above gets a component before reaching
				// here.
				machine.PrimaryServerVersion = machine.Components.First().Description;
			}

			return resultMachines.ToArray();
		}
	}
}
