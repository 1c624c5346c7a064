/*
 * Exposes the enterprise server's system-level operations as static methods: named settings
 * groups, first-run account setup, licensing, server upgrades, maintenance flags, proxy settings
 * and database encryption. Nearly all persistence goes through GetSystemSettingsInternal and
 * SetSystemSettings. The first reads a named group as name/value pairs; the second writes the
 * group back as an XML property list. Any property whose name contains "password" is decrypted on
 * read and encrypted on write. Many public entry points first call SecurityContext.CheckAccount
 * and return null, a negative code or a default value when the caller lacks rights. Long-running
 * or failure-prone work is wrapped in TaskManager.StartTask and CompleteTask, so results and
 * errors land in the task log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers;
using TalleRex.Providers.AutoDiscovery;
using TalleRex.Providers.Common;
using TalleRex.Providers.OS;
using TalleRex.Providers.Upgrade;
using TalleRex.Providers.Users.Security;
using ScheduleState = TalleRex.EnterpriseServer.Base.HostedSolution.ScheduleState;
using ScheduleType = TalleRex.EnterpriseServer.Base.HostedSolution.ScheduleType;
using TalleRex.Core;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.Core.Settings;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Holds no instance data and cannot be constructed by callers; every member is static.
	/// </summary>
	public class SystemController
	{
        private static readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero; //otherwise intellisense complains about ambiguity between overloaded methods
        /// <summary>
        /// Key under which GetMaintenanceMode caches the parsed mode in the ASP.NET cache;
        /// SetMaintenanceMode removes the same key so a change is seen at once.
        /// </summary>
        private const string MAINTENANCE_CACHE_KEY = "MaintenanceCache";
        /// <summary>
        /// Absolute lifetime of the cached maintenance mode, so a mode stored by another process is
        /// picked up within at most this many seconds.
        /// </summary>
        private const int MAINTENANCE_CACHE_TIMEOUT = 5; //seconds

        private SystemController()
		{
		}

		/// <summary>
		/// Admin-only read of a settings group with password-named values decrypted; returns null
		/// instead of a negative code when the account check fails.
		/// </summary>
		public static SystemSettings GetSystemSettings(string settingsName)
		{
			// check account
			if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
				return null;

            return GetSystemSettingsInternal(settingsName, true);
        }

        /// <summary>
        /// Lighter check than GetSystemSettings: any non-demo account passes, and the caller
        /// chooses whether password-named values are decrypted.
        /// </summary>
        public static SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt)
        {
            // check account
            if (SecurityContext.CheckAccount(DemandAccount.NotDemo) < 0)
                return null;

            return GetSystemSettingsInternal(settingsName, decrypt);
        }

        /// <summary>
        /// Builds a SystemSettings from the rows the provider returns for the group, one
        /// PropertyName/PropertyValue pair per row. A name that contains "password" in any letter
        /// case, such as "SmtpPassword", has its value run through CryptoUtils.Decrypt when
        /// decryptPassword is true. With no rows the result is an empty settings object rather than
        /// null. No account check is made here.
        /// </summary>
        internal static SystemSettings GetSystemSettingsInternal(string settingsName, bool decryptPassword)
		    {
		        var settings = new SystemSettings();
		        IDataReader reader = null;
		        try
		        {
		            reader = DataProvider.GetSystemSettings(settingsName);

		            while (reader.Read())
		            {
		                var propertyName = (string) reader["PropertyName"];
                        var propertyValue = (string)reader["PropertyValue"];
                        if ((propertyName.ToLower().IndexOf("password") != -1) && decryptPassword)
                        {
                            propertyValue = CryptoUtils.Decrypt(propertyValue);
                        }
		                settings[propertyName] = propertyValue;
		            }
		        }
		        finally
		        {
		            // Closing in finally also runs when a cast or a decryption throws partway
		            // through the rows.
		            if (reader != null && !reader.IsClosed)
		            {
		                reader.Close();
		            }
		        }

		        return settings;
		    }

		/// <summary>
		/// Serialises every pair into a properties element holding one property element per pair,
		/// with name and value attributes, and hands the XML to the provider in one call.
		/// Password-named values are always encrypted here. Callers that read a group, change one
		/// key and save it back must therefore read with decryption on, or stored passwords get
		/// encrypted a second time. Returns the negative account-check code for non-admins, else 0.
		/// </summary>
		public static int SetSystemSettings(string settingsName, SystemSettings settings)
		{
			// check account
			int accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
			if (accountCheck < 0) return accountCheck;

			//
			// XmlDocument
			var doc = new System.Xml.XmlDocument();
			var nodeProperties = doc.CreateElement("properties");

			foreach (var pair in settings.SettingsArray)
			{
				string		propertyName  = pair[0];
				string		propertyValue = pair[1];
                if (propertyName.ToLower().IndexOf("password") != -1)
                    propertyValue = CryptoUtils.Encrypt(propertyValue);

				var nodeProperty = doc.CreateElement("property");
				nodeProperty.SetAttribute("name", propertyName);
                nodeProperty.SetAttribute("value", propertyValue);

				nodeProperties.AppendChild(nodeProperty);
			}

			// set properties
			DataProvider.SetSystemSettings(settingsName, nodeProperties.OuterXml);

			return 0;
		}

		/// <summary>
		/// Setup mode is on while the SetupSettings group holds a non-empty EnabledSCPA value; no
		/// decryption is needed because only presence is tested.
		/// </summary>
		public static bool GetSystemSetupMode()
		{
			var settings  = GetSystemSettingsInternal("SetupSettings", false);

			return !string.IsNullOrEmpty(settings["EnabledSCPA"]);
		}

		/// <summary>
		/// Sets the passwords of two fixed accounts, user id 1 and the user named "admin", in that
		/// order, and then saves an empty SetupSettings group. Returns -999 when setup mode is off
		/// or anything throws; otherwise it returns the first negative code from
		/// ChangeUserPassword. If A's change succeeds and B's fails, A keeps its new password. The
		/// task is completed in finally on every path.
		/// </summary>
		public static int SetupControlPanelAccounts(string passwordA, string passwordB, string ip)
		{
			try
			{
				TaskManager.StartTask("SYSTEM", "COMPLETE_SCPA");

				// Passwords are logged only as asterisks; the IP address is logged as given.
				TaskManager.WriteParameter("Password A", "***");
				TaskManager.WriteParameter("Password B", "***");
				TaskManager.WriteParameter("IP Address", ip);

			    // Refuses to run unless EnabledSCPA is set, logging a warning and returning -999.
			    if (!GetSystemSetupMode())
			    {
			        TaskManager.WriteWarning("Attempt to execute SCPA procedure for an uknown reason");
                    return -999;
			    }

                // The calls below run under an admin principal on this thread; no account check is
                // made anywhere before this point.
                SecurityContext.SetThreadAdminPrincipal();

                UserInfoInternal userA = UserController.GetUserInternally(1); //enterpriseadministrator
                UserInfoInternal userB = UserController.GetUserInternally("admin"); //administrator

				int resultA = UserController.ChangeUserPassword(userA.UserId, passwordA, null, true);
				if (resultA < 0)
				{
				    TaskManager.WriteParameter("Result Code A", resultA);
					return resultA;
				}

                int resultB = UserController.ChangeUserPassword(userB.UserId, passwordB, null, true);
                if (resultB < 0)
                {
                    TaskManager.WriteParameter("Result Code B", resultB);
                    return resultB;
                }

				// An empty property set is written to SetupSettings, the same group
				// GetSystemSetupMode reads EnabledSCPA from.
				SystemSettings settings = SystemSettings.Empty;
			
				SetSystemSettings("SetupSettings", settings);
				
				return 0;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				return -999;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Walks every component of every machine in order and compares each Description with the
        /// one before it; the first mismatch returns true. For descriptions "1.2", "1.2", "1.3" it
        /// returns true at the third; with zero or one component it returns false.
        /// </summary>
        public static bool AnyComponentDifferentVersion()
		{
            var machines = GetServerMachines(null);

		    string version = null;
		    foreach (var component in machines.SelectMany(o => o.Components))
		    {
		        if (version != null && version != component.Description)
		        {
		            return true;
		        }
		        version = component.Description;
		    }

		    return false;
		}

	    /// <summary>
	    /// True only when the caller passes the non-demo check and all three Twilio values are
	    /// non-empty; password-named values stay encrypted here because decrypt is false.
	    /// </summary>
	    public static bool CheckIsTwilioEnabled()
	    {
	        var settings = GetSystemSettingsActive("TwilioSettings", false);
	        return settings != null && !string.IsNullOrEmpty(settings.GetValueOrDefault("TwilioAccountSid", string.Empty))
	               && !string.IsNullOrEmpty(settings.GetValueOrDefault("TwilioAuthToken", string.Empty))
	               && !string.IsNullOrEmpty(settings.GetValueOrDefault("TwilioPhoneFrom", string.Empty));
	    }

        /// <summary>
        /// Converts each EmailAttachment's bytes into a MemoryStream-backed Attachment that keeps
        /// its name and content type. The attachments go to MailHelper.SendMessage with Normal
        /// priority, and the helper's result code is returned unchanged. A null attachments array
        /// is forwarded as null.
        /// </summary>
        public static int SendMail(string from, string to, string subject, string body, bool isHtml, EmailAttachment[] attachments)
		{
			TaskManager.StartTask("SYSTEM", "SEND_MAIL");
            LogExtension.WriteVariables(new { from, to, subject, isHtml });

		    Attachment[] netAttachments = null;

		    if (attachments != null)
		    {
		        netAttachments = attachments.Select(a => new Attachment(new MemoryStream(a.Bytes), a.Name, a.Type)).ToArray();
		    }

			int result = MailHelper.SendMessage(
				from,
				to,
				"",
				subject,
				body,
				null,
				MailPriority.Normal,
                isHtml,
                netAttachments,
                null);

			TaskManager.CompleteTask();

			return result;
		}

        /// <summary>
        /// These three defaults read a single property by name straight from the provider, with no
        /// group name and no account check.
        /// </summary>
        public static string GetDefaultCountry()
		{
            return DataProvider.GetSystemSettingValueByPropertyName("Country");
		}

        public static string GetDefaultCulture()
        {
            return DataProvider.GetSystemSettingValueByPropertyName("Culture");
        }

        public static string GetDefaultLanguage()
        {
            return DataProvider.GetSystemSettingValueByPropertyName("Language");
        }

        /// <summary>
        /// Maps the provider's quota DataSet into QuotaInfo objects through ObjectUtils; no account
        /// check is made.
        /// </summary>
        public static List<QuotaInfo> GetQuotas()
		{
			var quotas = new List<QuotaInfo>();

			var dr = DataProvider.GetQuotas();
			ObjectUtils.FillCollectionFromDataSet(quotas, dr);

			return quotas;
		}

        #region License

        /// <summary>
        /// GetCurrentLicense, GetMachineSID, GetLicenseCommonSettings and VerifyLicense make no
        /// account check, while the methods that change or fetch licenses require an admin.
        /// </summary>
        public static string GetCurrentLicense()
        {
            return LicensingHelper.GetCurrentLicense();
        }

        public static string GetMachineSID()
        {
            return LicenseManager.GetComputerSid();
        }

        /// <summary>
        /// Returns the negative account-check code for non-admins, otherwise the helper's result.
        /// </summary>
        public static int SetLicense(string licenseXml)
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }
            return LicensingHelper.SetLicense(licenseXml);
        }

        public static LicenseCommonSettings GetLicenseCommonSettings()
        {
            return LicensingHelper.GetLicenseCommonSettings();
        }

        public static int SetLicenseCommonSettings(LicenseCommonSettings commonSettings)
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }
            return LicensingHelper.SetLicenseCommonSettings(commonSettings);
        }

        public static int VerifyLicense(string licenseXml)
        {
            return LicensingHelper.VerifyLicense(licenseXml);
        }

        /// <summary>
        /// Calls that reach outside the server pass the stored proxy settings from
        /// GetProxySettings; a non-admin gets null.
        /// </summary>
        public static string RequestFreeLicense(LicenseFile licenseFile)
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            return accountCheck < 0 ? null : LicensingHelper.RequestFreeLicense(licenseFile, GetProxySettings());
        }

        public static string RequestPremiumLicense(LicenseFile licenseFile)
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            return accountCheck < 0 ? null : LicensingHelper.RequestPremiumLicense(licenseFile, GetProxySettings());
        }

        public static string UpdateLicense()
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            // Passes the currently stored license text to the helper together with the proxy
            // settings.
            return accountCheck < 0 ? null : LicensingHelper.UpdateLicense(GetCurrentLicense(), GetProxySettings());
        }

        public static string GetExisted()
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            // Looks up existing licenses by this machine's SID.
            return accountCheck < 0 ? null : LicensingHelper.GetExisted(GetMachineSID(), GetProxySettings());
        }

        public static string GetBillingUrl(string sid)
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            return accountCheck < 0 ? null : LicensingHelper.GetBillingUrl(sid);
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// Return latest cynedex version number
        /// </summary>
        public static string GetLatestVersionNumber()
        {
            // Non-admins get null and no task is logged. Otherwise the lookup runs inside a SYSTEM
            // task; errors are logged and rethrown, and the task is completed in finally.
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return null;
            }

            TaskManager.StartTask("SYSTEM", "GET_LATEST_VERSION");
            try
            {
                var versionNumber = UpgradeHelper.GetLatestCynedexVersionNumber(GetProxySettings());
                return versionNumber;
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Return build date by version
        /// </summary>
        /// <param name="version">version</param>
        /// <returns>date template yyyy-mm-ddT00:00:00 T - static part</returns>
        public static DateTime? GetBuildDate(string version)
        {
            // Same task pattern as GetLatestVersionNumber; a non-admin gets null, which the
            // nullable return type allows.
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return null;
            }

            TaskManager.StartTask("SYSTEM", "GET_BUILD_DATE");
            try
            {
                var buildDate = UpgradeHelper.GetBuildDate(version, GetProxySettings());
                return buildDate;
            }
            catch (Exception exception)
            {
                TaskManager.WriteError(exception);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Return current build date
        /// </summary>
        /// <returns>date template yyyy-mm-ddT00:00:00 T - static part</returns>
        public static DateTime GetCurrentBuildDate()
        {
            // DateTime.MinValue stands for a failed account check, since the return type is not
            // nullable.
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            if (accountCheck < 0)
            {
                return DateTime.MinValue;
            }
            return UpgradeHelper.GetCurrentBuildDate();
        }

        ///<summary>
        /// Return current database verison number
        ///</summary>
        public static long GetDatabaseVersionNumber()
        {
            // check account
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            // -1 signals a failed account check.
            return accountCheck < 0 ? -1 : DataProvider.GetDatabaseVersion();
        }

        ///<summary>
        /// Return current database build date
        ///</summary>
        public static string GetDatabaseBuildDate()
        {
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            return accountCheck < 0 ? null : DataProvider.GetLastBuildDate();
        }

        /// <summary>
        /// Return list of server machines with database
        /// </summary>
        /// <param name="lastVersionNumber">target version number</param>
        /// <param name="portal">portal server</param>
        public static ServerMachine[] GetServerMachinesWithDb(ServerMachine portal, long lastVersionNumber)
        {
            // The main server is the machine whose PrimaryServerId is 0, and only it receives a
            // synthetic "Database" component. With no such machine, the list from
            // GetServerMachines is returned unsorted and without that component.
            var machines = GetServerMachines(portal);
            var main = machines.FirstOrDefault(machine => machine.PrimaryServerId == 0);

            if (main == null)
            {
                return machines;
            }

            // Status is "Ok" only when the database version equals lastVersionNumber exactly. For
            // database version 1200 and target 1200 the description reads "1200, <build date>,
            // Status: Ok"; for target 1201 it ends with "Status: Error".
            var dbVersionNumber = GetDatabaseVersionNumber();
            var isUpdated = (dbVersionNumber == lastVersionNumber);
            var status = isUpdated ? "Ok" : "Error";
            main.Components.Add(new ServerComponent
            {
                Name = "Database",
                Description = $"{dbVersionNumber}, {GetDatabaseBuildDate()}, Status: {status}",
                IsAzure = main.IsAzure
            });

            // Components are sorted by FullName inside each machine; the null-conditional leaves a
            // machine with no component list as null.
            machines.ForEach(m => m.Components = m.Components?.OrderBy(c => c.FullName).ToList());

            // Machines equal to main or portal come first, because OrderByDescending puts true
            // before false; the rest follow by the FullName of their first component after the
            // sort above.
            var result = machines
                .OrderByDescending(m => m == main || m == portal)
                .ThenBy(m => m.Components?.FirstOrDefault()?.FullName)
                .ToArray();

            return result;
        }

            /// <summary>
            /// Return list of server machines
            /// </summary>
            /// <param name="portal">portal server</param>
            /// <param name="withErrorLog">with error log</param>
        public static ServerMachine[] GetServerMachines(ServerMachine portal, bool withErrorLog = true)
        {
            // check account
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            // Non-admins get null. The task is opened before the helper call because
            // TaskManager.TopTask.Guid is passed to it. Machines with an Error are logged as
            // warnings only when withErrorLog is true; the others are always logged with their SID
            // and GUID.
            if (accountCheck < 0)
            {
                return null;
            }

            TaskManager.StartTask("SYSTEM", "GET_MACHINES_FOR_UPDATE");

            var servers = EsUpgradeHelper.GetServerMachines(portal, TaskManager.TopTask.Guid);

            if (withErrorLog)
            {
                foreach (var serv in servers.Where(server => server.Error != null))
                {
                    TaskManager.WriteWarning("Server " + serv.Components?.FirstOrDefault()?.Name + " has error " + serv.Error);
                }
            }

            foreach (var serv in servers.Where(server => server.Error == null))
            {
                TaskManager.Write($"Server {serv.Components.First().Name} found (SID: {serv.SID}, GUID: {serv.Guid})");
            }

            TaskManager.CompleteTask();

            return servers;
        }

        ///<summary>
        /// Force stop scheduler update all assemblies
        ///</summary>
        public static void ForceStop()
        {
            // Cancels any update in progress and makes no account check. Running tasks under the
            // three update-related names are stopped, and the immediate-update scheduler is
            // deleted. Among the scheduled-time schedulers, a one-time one is deleted, while a
            // recurring one is only stopped and keeps its definition. Afterwards SchedulerUpdated
            // is set to "0" and NeedUpdateDashboard to "1".
            var scheduler = SchedulerController.GetSchedulerByTask("SCHEDULE_TASK_UPDATE_SERVERS");
            var allSchedulers = SchedulerController.GetSchedulersByTask("SCHEDULE_TASK_UPDATE_SERVERS_BY_SCHEDULED_TIME");

            // Stop tasks
            var allTasks = TaskController.GetProcessTasks(BackgroundTaskStatus.Running);
            // Each stopped task gets a "Forcibly stopped" line in its own log before StopTask is
            // called.
            foreach (var task in allTasks.Where(t =>
                t.TaskName == "UPDATE_SERVER_WITH_SCHEDULER" ||
                t.TaskName == "SCHEDULE_TASK_UPDATE_SERVERS" ||
                t.TaskName == "UpgradeServerByScheduledTimeTask"))
            {
                TaskManager.Write(task.Guid, "Forcibly stopped");
                TaskManager.StopTask(task.TaskId, true);
            }

            if (scheduler != null)
            {
                SchedulerController.DeleteSchedule(scheduler.ScheduleId);
            }

            if (allSchedulers.Count > 0)
            {
                // Only the first one-time and the first non-one-time schedule are handled; any
                // further matches are left as they are.
                var upgradeServerScheduler = allSchedulers.FirstOrDefault(s => s.ScheduleType == ScheduleType.OneTime);

                if (upgradeServerScheduler != null)
                {
                    SchedulerController.DeleteSchedule(upgradeServerScheduler.ScheduleId);
                }

                var upgradeServerByScheduledTimeScheduler = allSchedulers.FirstOrDefault(s => s.ScheduleType != ScheduleType.OneTime);

                if (upgradeServerByScheduledTimeScheduler != null)
                {
                    SchedulerController.StopSchedule(upgradeServerByScheduledTimeScheduler.ScheduleId);
                }
            }

            SetIsSchedulerUpdating("0");
            SetNeedUpdateDashboard("1");
        }

        /// <summary>
        /// Add schedule task (if auto disable check box is checked disable maintenance mode after update)
        /// </summary>
        /// <param name="serverIds">Server ids</param>
        /// <param name="autoDisableMaintenance">Parameter whos specify if maintenance mode must be disabled after update or not</param>
        public static void Upgrade(string serverIds, bool autoDisableMaintenance)
        {
            //check account
            var accountCheck = SecurityContext.CheckAccount(DemandAccount.IsAdmin);
            // Non-admins return silently. If a running schedule already carries
            // SCHEDULE_TASK_UPDATE_SERVERS, an exception is thrown before anything is queued.
            // Otherwise the method queues the one-time update task, resets SchedulerUpdated to "0"
            // and stores the auto-disable choice as "1" or "0" in AutoDisableMode. On Azure it
            // also triggers an Enterprise Server update through AzureDeploy.
            if (accountCheck < 0)
            {
                return;
            }

            // check schedulers
            var schedules = new List<ScheduleInfo>();
            ObjectUtils.FillCollectionFromDataSet(schedules, SchedulerController.GetSchedules((int)ScheduleState.Running));

            if (schedules.Any(s => s.TaskId == "SCHEDULE_TASK_UPDATE_SERVERS"))
            {
                throw new Exception("Previous update has not finished yet. Please wait or remove corresponding Scheduler Task.");
            }

            // add upgrade task
            UpgradeAddTask(serverIds);

            // set scheduler status
            SetIsSchedulerUpdating("0");
            // set maintenance settings
            SetIsMaintenanceAutoDisabled(autoDisableMaintenance ? "1" : "0");

            if (AzureDeploy.Instance.IsAzure())
            {
                AzureDeploy.Instance.Update(ServerTypes.EnterpriseServer);
            }
        }

        /// <summary>
        /// Queues a one-time SCHEDULE_TASK_UPDATE_SERVERS task owned by user id 1, passing the
        /// server id string unchanged as the single SERVER_ID parameter.
        /// </summary>
        private static void UpgradeAddTask(string serverId)
        {
            //add schedule task
            OrganizationController.AddScheduleTask(1 //EnterpriseAdmin User Id
                , "SCHEDULE_TASK_UPDATE_SERVERS"
                , "Update servers"
                , "OneTime"
                , new ScheduleTaskParameterInfo
                {
                    TaskId = "SCHEDULE_TASK_UPDATE_SERVERS",
                    DataType = ScheduleTaskParameterType.ServerId,
                    ParameterId = "SERVER_ID",
                    ParameterValue = serverId
                });
        }

        /// <summary>
        /// Gets last Update task retults
        /// </summary>
        public static TaskLogDetails[] GetLastUpdateLog()
        {
            // Builds up to four log entries from two update flows: the immediate update, whose
            // schedule item is "Update servers", and the update by scheduled time. For each flow,
            // GetLog picks the newer of the background task and the audit record. The
            // machine-level log is added only when its flow's run-schedule log exists and the
            // machine log started at or after it.
            var backgrounds = TaskController.GetTasks();
            BackgroundTask backRunSchedule = GetLastBackgroundTask(backgrounds, "RUN_SCHEDULE", "Update servers"),
                backUpdateScheduler = GetLastBackgroundTask(backgrounds, "UPDATE_SERVER_WITH_SCHEDULER", "");
            LogRecord auditRunSchedule = GetLastAutidLog("SCHEDULER", "RUN_SCHEDULE", "Update servers"),
                auditUpdateScheduler = GetLastAutidLog("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", "");

            TaskLogDetails logLocalServers = GetLog(backRunSchedule, auditRunSchedule, "Start update remote servers"),
                logUpdateScheduler = GetLog(backUpdateScheduler, auditUpdateScheduler, "Start update a machine with the Scheduler");

            List<TaskLogDetails> l = new List<TaskLogDetails>();

            if (logLocalServers != null)
            {
                l.Add(logLocalServers);
                if (logUpdateScheduler != null && logUpdateScheduler.StartDate >= logLocalServers.StartDate)
                {
                    l.Add(logUpdateScheduler);
                }
            }

            // Same selection repeated for the scheduled-time flow, whose run is logged with item
            // name UpgradeServerByScheduledTimeTask.
            backRunSchedule = GetLastBackgroundTask(backgrounds, "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            backUpdateScheduler = GetLastBackgroundTask(backgrounds, "UpgradeServerByScheduledTimeTask", "");
            auditRunSchedule = GetLastAutidLog("SCHEDULER", "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            auditUpdateScheduler = GetLastAutidLog("SYSTEM", "UpgradeServerByScheduledTimeTask", "");

            logLocalServers = GetLog(backRunSchedule, auditRunSchedule, "Start update remote servers");
            logUpdateScheduler = GetLog(backUpdateScheduler, auditUpdateScheduler, "Start update a machine with the Scheduler");

            if (logLocalServers != null)
            {
                l.Add(logLocalServers);
                if (logUpdateScheduler != null && logUpdateScheduler.StartDate >= logLocalServers.StartDate)
                {
                    l.Add(logUpdateScheduler);
                }
            }

            return l.ToArray();
        }

        /// <summary>
        /// Exact match on task and item name; tasks with a start date in the future are excluded,
        /// and the newest remaining one is returned, or null.
        /// </summary>
        private static BackgroundTask GetLastBackgroundTask(List<BackgroundTask> backgrounds, string taskName, string itemName)
        {
            return
                backgrounds.Where(b => b.TaskName == taskName && b.ItemName == itemName)
                           .Where(b => b.StartDate <= DateTime.Now).OrderByDescending(b => b.StartDate)
                           .FirstOrDefault();
        }

        /// <summary>
        /// Queries the audit log for the current user, limited to records from midnight three days
        /// ago until now and sorted newest first. The first table's first cell is read as a record
        /// count, zero meaning none. Otherwise the first cell of the second table is used as the
        /// record id for GetAuditLogRecord.
        /// </summary>
        private static LogRecord GetLastAutidLog(string sourceName, string taskName, string itemName)
        {
            var data = AuditLog.GetAuditLogRecordsPaged(
                SecurityContext.User.UserId, 0, 0, itemName,
                DateTime.Today.AddDays(-3), DateTime.Now, sourceName, taskName, 0, 0,
                "L.StartDate DESC", 0, 1, true, true, true, false);

            if ((int)data.Tables[0].Rows[0][0] == 0)
            {
                return null;
            }

            return AuditLog.GetAuditLogRecord(data.Tables[1].Rows[0][0].ToString());
        }

        /// <summary>
        /// Returns a log from whichever source started later. The audit record is used when there
        /// is no background task or the audit started later; the background task is used when there
        /// is no audit record or the task started later. With both null, or both present with equal
        /// StartDate, neither branch applies and null is returned. PreText puts the chosen start
        /// date in front of preText.
        /// </summary>
        private static TaskLogDetails GetLog(BackgroundTask backTask, LogRecord auditLog, string preText)
        {
            if (backTask == null && auditLog != null || backTask != null && auditLog != null && auditLog.StartDate > backTask.StartDate)
            {
                return new TaskLogDetails
                {
                    StartDate = auditLog.StartDate,
                    PreText = string.Format("{0} - {1}", auditLog.StartDate, preText),
                    ExecutionLog = auditLog.ExecutionLog
                };
            }

            if (backTask != null && auditLog == null || backTask != null && auditLog != null && backTask.StartDate > auditLog.StartDate)
            {
                // Loads the task's logs into backTask.Logs before the task is formatted.
                backTask.Logs = TaskController.GetLogs(backTask, backTask.StartDate);
                string log = TaskManager.FormatExecutionLog(backTask);

                return new TaskLogDetails
                {
                    StartDate = backTask.StartDate,
                    PreText = string.Format("{0} - {1}", backTask.StartDate, preText),
                    ExecutionLog = log
                };
            }

            return null;
        }

        /// <summary>
        /// DoUpgrade (used on scheduler task)
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="serverName">server name</param>
        /// <param name="guid">scheduler background task guid</param>
        /// <param name="version">version</param>
        public static void DoUpgrade(int serverId, string serverName, Guid guid, string version)
        {
            // check account
            if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
            {
                // Non-admins return without logging anything.
                return;
            }

            // Runs one server's upgrade for a scheduler task whose log guid is passed in, so every
            // Write lands in that task. Server id 0 upgrades this enterprise server through
            // UpgradeHelper. A remote server whose version starts with "1.0" is upgraded through
            // its ServerInfo, and the method returns at once. Otherwise the remote upgrade runs on
            // a background task while this thread polls the version once a minute for up to 15
            // minutes. Exceptions outside the polling loop are logged, not rethrown.
            TaskManager.Guid = guid;
            // Deadline for polling; starting at 10:00, the loop gives up on the first check after
            // 10:15.
            var timeout = DateTime.Now.AddMinutes(15);
            TaskManager.Write("Start updating " + serverName + ". Timeout time: " + timeout.ToLongTimeString());
            try
            {
                if (serverId == 0)
                {
                    // can use 'UpgradeServer()'
                    UpgradeHelper.UpgradeServer(GetProxySettings());
                }
                else
                {
                    if (version != null && version.StartsWith("1.0")) // version < 1.1
                    {
                        // can use 'Upgrade()'
                        var serverInfo = ServerController.GetServerByIdInternal(serverId);
                        var serverSample = new Core.Web.ServerInfo(serverInfo.ServerUrl);
                        serverSample.UpgradeServerTo1p1(GetProxySettings(), serverInfo.Password);
                        return;
                    }

                    // start task
                    var serviceProvider = new ServiceProvider();
                    ServiceProviderProxy.ServerInit(serviceProvider, serverId);
                    var autoDiscovery = new AutoDiscovery();
                    ServiceProviderProxy.ServerInit(autoDiscovery, serverId);
                    // The version read before the upgrade starts is the baseline; any different
                    // version reported later is taken as success.
                    var oldVersion = autoDiscovery.GetServerVersion();
                    // Started on a thread-pool task so this thread stays free to poll the version
                    // while the call runs.
                    var upgradeTask = Task.Run(() =>
                    {
                        serviceProvider.UpgradeServer(ServerTypes.Server);
                    });
                    
                    while (true)
                    {
                        // Sleeps first, so the earliest check comes one minute after the start and
                        // about 15 checks are made before the deadline.
                        Thread.Sleep(TimeSpan.FromMinutes(1));

                        if (timeout < DateTime.Now)
                        {
                            TaskManager.WriteWarning("Server " + serverName + " update was timed out.");
                            break;
                        }

                        try
                        {
                            // A faulted task is logged on each pass but does not end the loop;
                            // polling continues until the version changes or the deadline passes.
                            if (upgradeTask.IsFaulted)
                            {
                                TaskManager.WriteError(upgradeTask.Exception, "Server " + serverName + " has error on update.");
                            }

                            var newVersion = autoDiscovery.GetServerVersion();

                            if (oldVersion == newVersion)
                            {
                                TaskManager.Write($"Server {serverName} version still {oldVersion} (status: {upgradeTask.Status}).");
                            }
                            else
                            {
                                TaskManager.Write("Server " + serverName + " was successfully updated from " + oldVersion + " to " + newVersion + " version. Task was stopped by code.");
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // A version read that throws is logged with the last known version,
                            // and the loop carries on.
                            TaskManager.Write("Server " + serverName + " failed to get version number during installation. Last version was " + oldVersion + ". " + e.Message);
                        }
                    }

                    TaskManager.Write("Server " + serverName + " finished.");
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Server " + serverName + " failed to update. See CYNEDEXInstallation.log.txt for more details (please find it by the file search)");
            }
        }

        /// <summary>
        /// Gets IsSchedulerUpdated
        /// </summary>
        public static string GetIsSchedulerUpdating()
        {
            // Returns "0" when SchedulerUpdated is missing or empty; the constant makes the read
            // decrypt password-named values.
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);

            return string.IsNullOrEmpty(settings?["SchedulerUpdated"]) ? "0" : settings["SchedulerUpdated"];
        }

        /// <summary>
        /// Sets IsSchedulerUpdating.
        /// </summary>
        /// <param name="isUpdated">is Scheduler updating</param>
        public static int SetIsSchedulerUpdating(string isUpdated)
        {
            // Reads the whole MaintenanceSettings group, changes one key and writes all of it
            // back. Reading with decryption on matters because SetSystemSettings encrypts
            // password-named values again. Returns the SetSystemSettings code, which is negative
            // for non-admins.
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);
            settings["SchedulerUpdated"] = isUpdated;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// Gets installation log file
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <returns>log file</returns>
        public static string GetInstallationLog(int serverId)
        {
            // check account
            if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
            {
                // Non-admins get an empty string.
                return "";
            }

            // Server id 0 reads the local installation log; any other id is read through a
            // ServiceProvider initialised for that server. Any failure is rethrown wrapped, with
            // the server id in the message and the original as the inner exception.
            try
            {
                if (serverId == 0)
                {
                    return UpgradeHelper.GetInstallationLog();
                }

                var esService = new ServiceProvider();
                ServiceProviderProxy.ServerInit(esService, serverId);
                return esService.GetInstallationLog();
            }
            catch (Exception exception)
            {
                throw new Exception($"Can not get log file (Server Id: {serverId}). Error: {exception.Message}.", exception);
            }
        }

        /// <summary>
        /// Check crypto key for upgrade
        /// </summary>
        public static bool CheckHasCryptoKeyForUpgrade()
        {
            // True only when a crypto key is set and differs from the literal compared here.
            return !Security.CryptoKey.IsNullOrEmpty() && Security.CryptoKey != "1234567890";
        }
        #endregion

        #region Maintenance

        /// <summary>
        /// Returns the cached mode when the HTTP cache holds one. Otherwise it parses the Mode
        /// value of MaintenanceSettings, defaulting to Off when empty, and caches it with absolute
        /// expiry for MAINTENANCE_CACHE_TIMEOUT seconds. Cache access uses empty catches and
        /// null-conditionals, so outside an HTTP request the settings are read on every call. A
        /// stored value that is not a MaintenanceMode name makes Enum.Parse throw.
        /// </summary>
        public static MaintenanceMode GetMaintenanceMode()
        {
            try
            {
                var mode = (MaintenanceMode?)HttpContext.Current?.Cache?[MAINTENANCE_CACHE_KEY];
                if (mode.HasValue)
                    return mode.Value;
            }
            catch (Exception) { }
            var result = MaintenanceMode.Off;
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);

            if (!string.IsNullOrEmpty(settings?["Mode"]))
            {
                result = (MaintenanceMode)Enum.Parse(typeof(MaintenanceMode), settings["Mode"]);
            }

            try
            {
                HttpContext.Current?.Cache?.Insert(MAINTENANCE_CACHE_KEY, result, null, DateTime.Now.AddSeconds(MAINTENANCE_CACHE_TIMEOUT), NoSlidingExpiration);
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// Writes the new mode and then drops the cache entry, so the next GetMaintenanceMode in
        /// this application reads the stored value instead of waiting out the cache lifetime.
        /// </summary>
        public static int SetMaintenanceMode(MaintenanceMode mode)
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);
            settings["Mode"] = mode.ToString();
            var result = SetSystemSettings("MaintenanceSettings", settings);
            try { HttpContext.Current?.Cache?.Remove(MAINTENANCE_CACHE_KEY); } catch(Exception) { }
            return result;
        }

        /// <summary>
        /// The maintenance flags below are stored as strings in MaintenanceSettings. Each getter
        /// returns "0" when its key is missing or empty, and each setter rewrites the whole group
        /// with one key changed.
        /// </summary>
        public static string GetIsMaintenanceAutoDisabled()
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);

            return string.IsNullOrEmpty(settings?["AutoDisableMode"]) ? "0" : settings["AutoDisableMode"];
        }

        public static int SetIsMaintenanceAutoDisabled(string isAutoDisabled)
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);
            settings["AutoDisableMode"] = isAutoDisabled;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public static string GetNeedUpdateDashboard()
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);

            return string.IsNullOrEmpty(settings?["NeedUpdateDashboard"]) ? "0" : settings["NeedUpdateDashboard"];
        }

        public static int SetNeedUpdateDashboard(string needUpdate)
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);
            settings["NeedUpdateDashboard"] = needUpdate;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public static int SetIsCompleteEmailSent(string isCompleteEmailSent)
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);
            settings["IsCompleteEmailSent"] = isCompleteEmailSent;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public static string GetIsCompleteEmailSent()
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", encryptPassword);

            return string.IsNullOrEmpty(settings?["IsCompleteEmailSent"]) ? "0" : settings["IsCompleteEmailSent"];
        }

        #endregion

        #region Proxy

        /// <summary>
        /// The whole ProxySettings object is serialised into the single "Value" property. That name
        /// does not contain "password", so the settings layer leaves it unencrypted, and the
        /// Password inside is decrypted separately here. An empty value yields a new default
        /// ProxySettings.
        /// </summary>
        public static ProxySettings GetProxySettings()
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("ProxySettings", encryptPassword);

            if (string.IsNullOrEmpty(settings?["Value"])) return new ProxySettings();

            var proxySettings = ObjectUtils.Deserialize<ProxySettings>(settings["Value"]);
            proxySettings.Password = CryptoUtils.Decrypt(proxySettings.Password);

            return proxySettings;
        }

        /// <summary>
        /// With the proxy enabled, an empty address returns -3500 and an address that is not an
        /// absolute URI returns -3501. When credentials are used, an empty user name returns -3502
        /// and an empty password -3503. None of these checks runs when the proxy is disabled, and
        /// no account check is made; on success the SetSystemSettings code is returned.
        /// </summary>
        public static int SetProxySettings(ProxySettings proxySettings)
        {
            if (proxySettings.Enabled)
            {
                if (string.IsNullOrEmpty(proxySettings.Address))
                {
                    return -3500;
                }
                if (!Uri.IsWellFormedUriString(proxySettings.Address, UriKind.Absolute))
                {
                    return -3501;
                }
                if (proxySettings.UseCredentials)
                {
                    if (string.IsNullOrEmpty(proxySettings.UserName))
                    {
                        return -3502;
                    }
                    if (string.IsNullOrEmpty(proxySettings.Password))
                    {
                        return -3503;
                    }
                }
            }
            // A password of exactly six spaces keeps the stored password, but only if the user
            // name is unchanged; otherwise -3504 is returned. Six spaces are not empty, so this
            // value passes the empty-password check above.
            if (proxySettings.Password == "      ")
            {
                var oldSettings = GetProxySettings();
                if (proxySettings.UserName != oldSettings.UserName)
                {
                    return -3504;
                }
                proxySettings.Password = oldSettings.Password;
            }
            // The password is encrypted inside the object before serialisation, matching the
            // decryption in GetProxySettings.
            proxySettings.Password = CryptoUtils.Encrypt(proxySettings.Password);
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("ProxySettings", encryptPassword);
            settings["Value"] = ObjectUtils.Serialize(proxySettings);
            return SetSystemSettings("ProxySettings", settings);
        }

        #endregion

        #region Encryption

        /// <summary>
        /// Master-key queries are forwarded to SecurityDataProvider without an account check.
        /// </summary>
        public static bool MasterKeyExists()
        {
            return SecurityDataProvider.MasterKeyExists();
        }

        public static bool IsMasterKeyEncryptedByServer()
        {
            return SecurityDataProvider.IsMasterKeyEncryptedByServer();
        }

        /// <summary>
        /// Returns the stored SQLEncryptionEnabled value as an int, or 0 when missing; a
        /// non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        public static int IsSQLEncryptionConverted()
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            return string.IsNullOrEmpty(settings?["SQLEncryptionEnabled"]) ? 0 : Convert.ToInt32(settings["SQLEncryptionEnabled"]);
        }

        public static int SetSQLEncryptionConverted(int enable)
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["SQLEncryptionEnabled"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Non-admins return silently; otherwise the key is created inside a SYSTEM task, with
        /// errors logged and rethrown.
        /// </summary>
        public static void CreateMasterKey(string password)
        {
            // check account
            if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0) return;

            TaskManager.StartTask("SYSTEM", "CREATE_MASTER_KEY");

            try
            {
                SecurityDataProvider.CreateMasterKey(password);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Encrypts through SecurityDataProvider and returns the bytes as Base64, treating null as
        /// an empty string. A task is opened only on failure, to log the error with the input
        /// masked, and the exception is rethrown.
        /// </summary>
        public static string Encrypt(string str)
        {
            try
            {
                return Convert.ToBase64String(SecurityDataProvider.Encrypt(str ?? ""));
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "SQL_ENCRYPT");
                TaskManager.WriteParameter("str", "***");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Input that is not valid Base64 is returned unchanged; "abc", three characters and so not
        /// Base64, comes back as "abc". When decryption yields null or empty, the original string
        /// is returned as well. Provider failures are logged with a hint about the master key and
        /// rethrown.
        /// </summary>
        public static string Decrypt(string str)
        {
            var strOrig = str ?? "";
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(strOrig);
            }
            catch // for unencrypted
            {
                return strOrig;
            }
            try
            {
                var result = SecurityDataProvider.Decrypt(bytes);
                return string.IsNullOrEmpty(result) ? strOrig : result;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "SQL_DECRYPT");
                TaskManager.WriteParameter("str", "***");
                TaskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// The big-data variants pass strings straight to the provider without Base64 handling;
        /// EncryptBigData turns null into an empty string, while DecryptBigData passes null on as
        /// it is.
        /// </summary>
        public static string EncryptBigData(string str)
        {
            try
            {
                return SecurityDataProvider.EncryptBigData(str ?? "");
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "SQL_ENCRYPT_BIG");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        public static string DecryptBigData(string str)
        {
            try
            {
                return SecurityDataProvider.DecryptBigData(str);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "SQL_DECRYPT_BIG");
                TaskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Re-encrypts every value found by GetAllEncrypteds: each is decrypted with CryptoUtils
        /// and encrypted again with the SQL-side Encrypt, and the old-to-new table goes to the
        /// provider in one call. SQLEncryptionEnabled is set to 1 only after that call returns. Any
        /// failure leaves the flag as it was and is logged and rethrown.
        /// </summary>
        public static void ConvertEncrypteds()
        {
            try
            {
                var dictTable = CreateDictionaryTable(SecurityDataProvider.GetAllEncrypteds());
                SecurityDataProvider.ConvertEncrypteds(dictTable);

                SetSQLEncryptionConverted(1);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("SYSTEM", "SQL_CONVERT_ENCRYPTEDS");
                TaskManager.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Two string columns: Original holds the stored value as given and NewPass its
        /// re-encrypted form, with one row per input, duplicates included.
        /// </summary>
        private static DataTable CreateDictionaryTable(List<OldEncryptedPasswords> originals)
        {
            var table = new DataTable();
            table.Columns.Add("Original", typeof(string));
            table.Columns.Add("NewPass", typeof(string));

            foreach (var pair in originals)
            {
                var oldDecrypted = CryptoUtils.Decrypt(pair.Pass);

                table.Rows.Add(pair.Pass, Encrypt(oldDecrypted));
            }

            return table;
        }

        /// <summary>
        /// Backup, restore and password reset share one pattern: a SYSTEM task around a single
        /// provider call, with errors logged and rethrown. None of them checks the account.
        /// </summary>
        public static void BackupMasterKey(string fileName, string password)
        {
            TaskManager.StartTask("SYSTEM", "BACKUP_MASTER_KEY");

            try
            {
                SecurityDataProvider.BackupMasterKey(fileName, password);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
            
        }

        public static void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            TaskManager.StartTask("SYSTEM", "RESTORE_MASTER_KEY");

            try
            {
                SecurityDataProvider.RestoreMasterKey(fileName, decryptPassword, newRecoveryPassword);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static void RestoreMasterKeyWithPassword(string password)
        {
            TaskManager.StartTask("SYSTEM", "RESTORE_MASTER_KEY_WITH_PASSWORD");

            try
            {
                SecurityDataProvider.RestoreMasterKeyWithPassword(password);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// VerifyRecoveryPassword runs first; an exception from it skips the reset and is logged
        /// and rethrown.
        /// </summary>
        public static void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            TaskManager.StartTask("SYSTEM", "RESET_MASTER_KEY_PASSWORD");

            try
            {
                SecurityDataProvider.VerifyRecoveryPassword(oldPassword);
                SecurityDataProvider.ResetRecoveryPassword(oldPassword, newPassword);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Writes the MoreFieldsEncrypted flag to SecuritySettings, whereas IsMoreFieldsEncrypted
        /// gets its answer from SecurityDataProvider and compares it with "1".
        /// </summary>
        public static int SetMoreFieldsEncrypted(int enable)
        {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["MoreFieldsEncrypted"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        public static bool IsMoreFieldsEncrypted()
        {
            return SecurityDataProvider.IsMoreFieldsEncrypted() == "1";
        }

        /// <summary>
        /// Queues a one-time SCHEDULE_TASK_ENCRYPT_DATABASE task with no parameters under user id
        /// 1. It throws instead when a running schedule already has that task id. The task is
        /// opened before the account check, so a non-admin call still opens and completes it.
        /// Errors pass through WriteError, and the exception it returns is thrown.
        /// </summary>
        public static void EncryptMoreFields()
        {
            try
            {
                TaskManager.StartTask("SYSTEM", "SQL_CONVERT_MORE_ENCRYPTEDS");

                // check account
                if (SecurityContext.CheckAccount(DemandAccount.IsAdmin) < 0) return;

                // check schedulers
                var schedules = new List<ScheduleInfo>();
                ObjectUtils.FillCollectionFromDataSet(schedules, SchedulerController.GetSchedules((int)ScheduleState.Running));

                if (schedules.Any(s => s.TaskId == "SCHEDULE_TASK_ENCRYPT_DATABASE"))
                {
                    throw new Exception("Previous encryption has not finished yet. Please wait or remove corresponding Scheduler Task (SCHEDULE_TASK_ENCRYPT_DATABASE).");
                }

                OrganizationController.AddScheduleTask(1, "SCHEDULE_TASK_ENCRYPT_DATABASE", "Encrypt database fields", "OneTime", new ScheduleTaskParameterInfo[0]);
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public static bool AreAllPasswordsSalted()
        {
            return SecurityDataProvider.AreAllPasswordsSalted();
        }

        /// <summary>
        /// Defaults to 64 when PasswordHashLength is not stored.
        /// </summary>
        public static int GetPasswordHashLength()
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("SecuritySettings", encryptPassword);

            return string.IsNullOrEmpty(settings?["PasswordHashLength"]) ? 64 : Convert.ToInt32(settings["PasswordHashLength"]);
        }

        public static int SetPasswordHashLength(int length)
        {
            const bool encryptPassword = true;
            var settings = GetSystemSettingsInternal("SecuritySettings", encryptPassword);
            settings["PasswordHashLength"] = length.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Hashes the stored password of each administrator, plus user id 1, with a new salt at the
        /// configured hash length. Users that already have a salt are skipped, and a failure for
        /// one user is logged while the loop moves on to the next. No account check is made here.
        /// </summary>
        public static void SaltAllPasswords()
        {
            TaskManager.StartTask("USER", "SALT_ALL_PASSWORDS");
            var users = UserController.GetUsers((int)UserGroups.Administrator, true, true);
            // This entry has only UserId set, so its log line shows an empty user name.
            users.Add(new UserInfo { UserId = 1 }); // enterpriseadministrator

            var length = GetPasswordHashLength();

            foreach (var u in users)
            {
                try
                {
                    TaskManager.Write($"User: {u.UserName}, UserId: {u.UserId}");
                    var user = UserController.GetUserInternally(u.Id);
                    if (!string.IsNullOrEmpty(user.Salt))
                    {
                        TaskManager.Write("User is already salted");
                        continue;
                    }

                    // CreatePasswordHash returns both hash and salt, and both are saved in one
                    // provider call.
                    var passwordAndSalt = CryptoUtils.CreatePasswordHash(user.Password, length);
                    DataProvider.ChangeUserPassword(u.Id, u.Id, passwordAndSalt.PasswordHash, passwordAndSalt.Salt);
                }
                catch (Exception exception)
                {
                    TaskManager.WriteError(exception);
                }
            }

            TaskManager.CompleteTask();
        }

        #endregion
    }
}
