/*
 * Serves system-level operations for the enterprise server: named settings groups stored in the
 * database, licensing calls, server upgrades, maintenance flags, proxy settings and database
 * encryption keys. Most of the state lives in settings groups. GetSystemSettingsInternal reads a
 * group into a SystemSettings bag, and SetSystemSettings writes the whole bag back as an XML
 * property list, so the single-key setters read, modify and rewrite their group. Public entry
 * points usually check the caller's account level first and return null, a negative code or
 * nothing on refusal. Long or risky operations are wrapped in a task-manager task so that
 * parameters and errors reach the execution log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Xml;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Utils;
using TalleRex.CoreBase.BusinessObjects.User;
using TalleRex.CoreBase.Upgrade;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.System;
using TalleRex.CoreEnterpriseServer.Base.Upgrade;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.CoreEnterpriseServer.Base.Users.Security;
using TalleRex.CoreEnterpriseServer.ORM.Entities;
using TalleRex.CoreEsToServerProxy;
using TalleRex.Extensions;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.System.Structures;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.ORM;
using TalleRex.EnterpriseServer.ORM.Managers;
using TalleRex.EnterpriseServer.ORM.QueryFilters.Logs;
using TalleRex.EnterpriseServer.Utils;
using MailPriority = System.Net.Mail.MailPriority;
using Task = System.Threading.Tasks.Task;
using ServerInfo = TalleRex.CoreEsToServerProxy.Proxy.ServerInfo;


namespace TalleRex.EnterpriseServer {
    /// <summary>
    /// Dependencies are held as Lazy so that each controller or helper is resolved only when a
    /// method first touches its Value. Methods that never need the scheduler, for example, do not
    /// create it.
    /// </summary>
    public class SystemController : ISystemController {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IServerController> _serverController;
        private readonly Lazy<ITaskController> _taskController;
        private readonly Lazy<ILicensingHelper> _licensingHelper;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        /// <summary>
        /// Process-local cache that holds only the maintenance mode here, under
        /// MAINTENANCE_CACHE_KEY, for MAINTENANCE_CACHE_TIMEOUT seconds. Values written by another
        /// process are seen only once an entry expires.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private const string MAINTENANCE_CACHE_KEY = "MaintenanceCache";
        private const int MAINTENANCE_CACHE_TIMEOUT = 5;  // sec

        private readonly TimeSpan NoSlidingExpiration = TimeSpan.Zero;

        public SystemController(
                ApiEnviromentHelper apiEnviromentHelper,
                Lazy<SecurityContext> securityContext,
                Lazy<IUserController> userController,
                Lazy<ISchedulerController> schedulerController,
                Lazy<IOrganizationController> organizationController,
                Lazy<IServerController> serverController,
                Lazy<ITaskController> taskController,
                IMemoryCache memoryCache,
                Lazy<ILicensingHelper> licensingHelper,
                Lazy<ITaskManager> taskManager,
                Lazy<IMailHelper> mailHelper,
                Lazy<IDataProvider> dataProvider
        ) {
            _memoryCache = memoryCache;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _mailHelper = mailHelper;
            _securityContext = securityContext;
            _userController = userController;
            _schedulerController = schedulerController;
            _organizationController = organizationController;
            _serverController = serverController;
            _taskController = taskController;
            _licensingHelper = licensingHelper;
            _taskManager = taskManager;
        }

        public SystemSettings GetSystemSettings(string settingsName) {
            // CheckAccount returns a negative code when the caller lacks the demanded level. A
            // non-Master caller therefore gets null rather than an exception, and password-like
            // values are returned decrypted to Master callers.
            return _securityContext.Value.CheckAccount(DemandAccount.Master) < 0 ? null : GetSystemSettingsInternal(settingsName, true);
        }

        public SystemSettings GetSystemSettingsActive(string settingsName, bool decrypt) {
            // Needs only Admin rather than Master, and lets the caller choose whether
            // password-like values come back decrypted or still encrypted.
            return _securityContext.Value.CheckAccount(DemandAccount.Admin) < 0 ? null : GetSystemSettingsInternal(settingsName, decrypt);
        }

        /// <summary>
        /// Reads every PropertyName/PropertyValue row of one settings group into a fresh
        /// SystemSettings. It never returns null: an unknown group yields an empty bag. Any
        /// property whose name contains "password" in any letter case, such as "SmtpPassword", is
        /// decrypted with CryptoUtils only when decryptPassword is true.
        /// </summary>
        public SystemSettings GetSystemSettingsInternal(string settingsName, bool decryptPassword) {
            var settings = new SystemSettings();

            IDataReader reader = null;
            try {
                reader = _dataProvider.Value.GetSystemSettings(settingsName);
                while (reader.Read()) {
                    var name = (string)reader["PropertyName"];
                    var value = (string)reader["PropertyValue"];

                    // Lowercasing before the search makes "Password", "PASSWORD" and
                    // "SmtpPassword" all match. SetSystemSettings uses the same test, so
                    // encryption on write and decryption on read always cover the same keys.
                    if ((name.ToLower().IndexOf("password") != -1) && decryptPassword) {
                        value = CryptoUtils.Decrypt(value, this);
                    }

                    settings[name] = value;
                }
            } finally {
                // The finally block closes the reader even when a cast or a decryption throws
                // mid-loop, so a failed read does not leave the data reader open.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return settings;
        }

        /// <summary>
        /// Requires Master and returns the negative check code otherwise. It serializes every
        /// name/value pair as &lt;property name=".." value=".."/&gt; under one &lt;properties&gt;
        /// element and hands the XML to the data provider. Values whose key contains "password" are
        /// encrypted here, so callers must pass plaintext. A bag read with decryptPassword false
        /// and written back would have those values encrypted a second time.
        /// </summary>
        public int SetSystemSettings(string settingsName, SystemSettings settings) {
            var check = _securityContext.Value.CheckAccount(DemandAccount.Master);
            if (check < 0)
                return check;

            var doc = new XmlDocument();
            var properties = doc.CreateElement("properties");

            foreach (var info in settings.SettingsArray) {
                var propertyName = info[0];
                var propertyValue = info[1];
                if (propertyName.ToLower().IndexOf("password") != -1) {
                    propertyValue = CryptoUtils.Encrypt(propertyValue, this);
                }

                var property = doc.CreateElement("property");
                property.SetAttribute("name", propertyName);
                property.SetAttribute("value", propertyValue);
                properties.AppendChild(property);
            }

            _dataProvider.Value.SetSystemSettings(settingsName, properties.OuterXml);
            return 0;
        }

        public bool GetSystemSetupMode() {
            var setupSettings = GetSystemSettingsInternal("SetupSettings", true);
            // Setup mode means the SetupSettings group holds a non-empty EnabledSCPA value.
            // SetupControlPanelAccounts clears that group, which turns this back to false.
            return !string.IsNullOrEmpty(setupSettings["EnabledSCPA"]);
        }

        /// <summary>
        /// Gated on setup mode rather than on the caller's account. It sets passwords for the user
        /// with id 1 and for the user named "admin", then empties SetupSettings so the procedure
        /// cannot run a second time. The passwords are written to the task log only as "***".
        /// </summary>
        public int SetupControlPanelAccounts(string passwordA, string passwordB, string ip) {
            try {
                _taskManager.Value.StartTask("SYSTEM", "COMPLETE_SCPA");

                _taskManager.Value.WriteParameter("Password A", "***");
                _taskManager.Value.WriteParameter("Password B", "***");
                _taskManager.Value.WriteParameter("IP Address", ip);

                // Outside setup mode the call is logged as a warning and returns -999. The finally
                // block still completes the task that was started above.
                if (!GetSystemSetupMode()) {
                    _taskManager.Value.WriteWarning("Attempt to execute SCPA procedure for an uknown reason");
                    return -999;
                }

                // Runs the rest under an admin principal, because the caller is not logged in
                // during setup. The later SetSystemSettings call would otherwise fail its Master
                // check.
                _securityContext.Value.SetThreadAdminPrincipal();
                var accountA = _userController.Value.GetUserInternally(1);
                var accountB = _userController.Value.GetUserInternally("admin");

                var result = _userController.Value.ChangeUserPassword(accountA.UserId, passwordA, null, true);
                // If account A fails, the method returns before touching account B and leaves
                // SetupSettings as it was. Setup mode stays on and the procedure can be retried.
                if (result < 0) {
                    _taskManager.Value.WriteParameter("Result Code A", result);
                    return result;
                }

                result = _userController.Value.ChangeUserPassword(accountB.UserId, passwordB, null, true);
                if (result < 0) {
                    _taskManager.Value.WriteParameter("Result Code B", result);
                    return result;
                }

                // Writing an empty settings bag clears EnabledSCPA, so GetSystemSetupMode reports
                // false from now on.
                SetSystemSettings("SetupSettings", SystemSettings.Empty);
                return 0;
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                return -999;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Walks every component of every server in order and returns true as soon as one
        /// Description differs from the previous one. For descriptions "2.1", "2.1", "2.2" it
        /// returns true at the third. With zero or one component, or all descriptions equal, it
        /// returns false.
        /// </summary>
        public bool AnyComponentDifferentVersion() {
            var servers = GetServerMachines(null);
            string scheduler = null;
            foreach (var component in servers.SelectMany(o => o.Components)) {
                if (scheduler != null && scheduler != component.Description) {
                    return true;
                }
                scheduler = component.Description;
            }

            return false;
        }
        public bool CheckIsTwilioEnabled() {
            // Reads with decrypt false, so the auth token is only checked for being non-empty,
            // never decrypted. A non-Admin caller gets null settings, and the method then returns
            // false.
            var settings = GetSystemSettingsActive("TwilioSettings", false);
            // All three of account SID, auth token and sender number must be present. Any missing
            // or empty value reports Twilio as disabled.
            return
                    settings != null &&
                    !string.IsNullOrEmpty(settings.GetValueOrDefault<string>("TwilioAccountSid", string.Empty)) &&
                    !string.IsNullOrEmpty(settings.GetValueOrDefault<string>("TwilioAuthToken", string.Empty)) &&
                    !string.IsNullOrEmpty(settings.GetValueOrDefault<string>("TwilioPhoneFrom", string.Empty));
        }

        /// <summary>
        /// Wraps the send in a SEND_MAIL task, logging sender, recipient, subject and format but
        /// not the body. It returns the mail helper's result code unchanged.
        /// </summary>
        public int SendMail(
            string from,
            string to,
            string subject,
            string body,
            bool isHtml,
            EmailAttachment[] attachments) {
            _taskManager.Value.StartTask("SYSTEM", "SEND_MAIL");
            LogExtension.WriteVariables(new { from, to, subject, isHtml }, _taskManager, "");

            System.Net.Mail.Attachment[] files = null;
            // Each attachment's byte array is wrapped in a MemoryStream, keeping the given file
            // name and content type. A null attachments array sends the message with files left
            // null.
            if (attachments != null)
                files = attachments.Select(a => new System.Net.Mail.Attachment(new System.IO.MemoryStream(a.Bytes), a.Name, a.Type)).ToArray();

            // The empty string is passed in the position after "to", and null in the position
            // after the body.
            var result = _mailHelper.Value.SendMessage(from, to, "", subject, body, null, MailPriority.Normal, isHtml,
                files);
            _taskManager.Value.CompleteTask();
            return result;
        }

        /// <summary>
        /// Country, culture and language are read by property name alone, without a settings group
        /// and without an account check.
        /// </summary>
        public string GetDefaultCountry() {
            return _dataProvider.Value.GetSystemSettingValueByPropertyName("Country");
        }

        public string GetDefaultCulture() {
            return _dataProvider.Value.GetSystemSettingValueByPropertyName("Culture");
        }

        public string GetDefaultLanguage() {
            return _dataProvider.Value.GetSystemSettingValueByPropertyName("Language");
        }

        public List<QuotaInfo> GetQuotas() {
            var list = new List<QuotaInfo>();
            // Fills the list from the DataSet by matching columns to QuotaInfo members. With no
            // rows the result is an empty list, not null.
            list.FillCollectionFromDataSet(_dataProvider.Value.GetQuotas());
            return list;
        }

        public string GetCurrentLicense() {
            return _licensingHelper.Value.GetCurrentLicense();
        }

        public string GetMachineSID() {
            return LicenseManager.GetComputerSid();
        }

        public int SetLicense(string licenseXml) {
            var check = _securityContext.Value.CheckAccount(DemandAccount.Master);
            // Only installing a license and changing common settings are restricted to Master
            // here. Reading and verifying a license go straight to the licensing helper.
            return check < 0 ? check : _licensingHelper.Value.SetLicense(licenseXml);
        }

        public LicenseCommonSettings GetLicenseCommonSettings() {
            return _licensingHelper.Value.GetLicenseCommonSettings();
        }

        public int SetLicenseCommonSettings(LicenseCommonSettings commonSettings) {
            var check = _securityContext.Value.CheckAccount(DemandAccount.Master);
            return check < 0 ? check : _licensingHelper.Value.SetLicenseCommonSettings(commonSettings);
        }

        public int VerifyLicense(string licenseXml) {
            return _licensingHelper.Value.VerifyLicense(licenseXml);
        }

        public string RequestFreeLicense(LicenseFile licenseFile) {
            // Free and premium license requests go through the proxy configured in ProxySettings.
            // Non-Master callers get null without any outbound call.
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? null : _licensingHelper.Value.RequestFreeLicense(licenseFile, GetProxySettings());
        }

        public string RequestPremiumLicense(LicenseFile licenseFile) {
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? null : _licensingHelper.Value.RequestPremiumLicense(licenseFile, GetProxySettings());
        }

        public string UpdateLicense() {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0)
                return null;

            // Renews using the license currently stored, so the caller supplies no license text of
            // its own.
            var currentLicense = GetCurrentLicense();
            return _licensingHelper.Value.UpdateLicense(currentLicense, GetProxySettings());
        }

        public string GetExisted() {
            // Looks up an existing license for this machine by its SID, through the configured
            // proxy.
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? null : _licensingHelper.Value.GetExisted(GetMachineSID(), GetProxySettings());
        }

        public string GetBillingUrl(string sid) {
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? null : _licensingHelper.Value.GetBillingUrl(sid);
        }

        /// <summary>
        /// Queries the latest available version through the proxy. Failures are logged to the
        /// GET_LATEST_VERSION task and rethrown, and the task is completed in either case.
        /// </summary>
        public string GetLatestVersionNumber() {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0)
                return null;

            _taskManager.Value.StartTask("SYSTEM", "GET_LATEST_VERSION");

            try {
                return UpgradeHelper.GetLatestCynedexVersionNumber(GetProxySettings());
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public DateTime? GetBuildDate(string version) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0)
                return null;

            _taskManager.Value.StartTask("SYSTEM", "GET_BUILD_DATE");

            try {
                // UpgradeHelper.GetBuildDate is asynchronous, and RunSync blocks this thread until
                // it finishes. Exceptions therefore surface inside this try block and are logged
                // before being rethrown.
                return CoreEsToServerProxy.Proxy.AsyncHelpers.RunSync(() => UpgradeHelper.GetBuildDate(version, GetProxySettings()));
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public DateTime GetCurrentBuildDate() {
            // DateTime.MinValue marks a refused caller, because DateTime is not nullable here.
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? DateTime.MinValue : UpgradeHelper.GetCurrentBuildDate();
        }

        public long GetDatabaseVersionNumber() {
            // -1 means the caller is not Master; otherwise it is the version number recorded in
            // the database.
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? -1 : _dataProvider.Value.GetDatabaseVersion();
        }

        public string GetDatabaseBuildDate() {
            return (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) ? null : _dataProvider.Value.GetLastBuildDate();
        }

        /// <summary>
        /// Lists servers and attaches a "Database" component to the primary server, the first with
        /// PrimaryServerId 0. If there is no primary server, the list is returned unsorted and
        /// without a database entry.
        /// </summary>
        public ServerMachine[] GetServerMachinesWithDb(ServerMachine portal, long lastVersionNumber) {
            var servers = GetServerMachines(portal);
            var main = servers.FirstOrDefault(x => x.PrimaryServerId == 0);
            if (main == null) {
                return servers;
            }

            var dbVersion = GetDatabaseVersionNumber();
            // Marked "Ok" only on an exact match with the caller's expected version: 1042 against
            // 1042 is Ok, while 1041 against 1042 is Error. A refused caller's -1 always gives
            // Error.
            var status = dbVersion == lastVersionNumber ? "Ok" : "Error";
            main.Components.Add(new ServerComponent {
                Name = "Database",
                Description = $"{dbVersion}, {GetDatabaseBuildDate()}, Status: {status}",
                IsAzure = main.IsAzure
            });

            // Sorts each server's components by FullName. This also makes the first component the
            // alphabetically first one, which the ordering below relies on.
            servers.ForEach(m => m.Components = m.Components?.OrderBy(c => c.FullName).ToList());

            // Ordering descending by a boolean puts true first, so the primary server and the
            // portal lead the list. The rest are ordered by their first component's FullName.
            return servers.OrderByDescending(m => m == main || m == portal).ThenBy(m => m.Components?.FirstOrDefault()?.FullName).ToArray();
        }

        /// <summary>
        /// Requires Master, otherwise returns null. Discovery runs inside a GET_MACHINES_FOR_UPDATE
        /// task whose Guid is passed to the upgrade helper, so the helper's own log entries join
        /// that task.
        /// </summary>
        public ServerMachine[] GetServerMachines(ServerMachine portal, bool withErrorLog = true) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0)
                return null;

            _taskManager.Value.StartTask("SYSTEM", "GET_MACHINES_FOR_UPDATE");

            var servers = EsUpgradeHelper.GetServerMachines(portal, _taskManager.Value.TopTask.Guid, _serverController, _taskManager);

            if (withErrorLog) {
                // With withErrorLog true, each server that reported an error is written as a
                // warning. The server is named by its first component, or an empty name when it
                // has none.
                foreach (var server in servers.Where(server => server.Error != null)) {
                    _taskManager.Value.WriteWarning("Server " + server.Components?.FirstOrDefault()?.Name + " has error " + server.Error);
                }
            }


            // Error-free servers are written as found together with their SID and GUID. This line
            // assumes every such server has at least one component.
            foreach (var server in servers.Where(server => server.Error == null)) {
                _taskManager.Value.Write($"Server {server.Components.First().Name} found (SID: {server.SID}, GUID: {server.Guid})");
            }
            _taskManager.Value.CompleteTask();
            return servers;
        }

        /// <summary>
        /// Cancels any server update in progress. It stops running tasks of the three update task
        /// names, removes the one-shot and one-time scheduled update schedules, and only stops the
        /// recurring schedule so it can be resumed later. It then clears the updating flag and asks
        /// the dashboard to refresh.
        /// </summary>
        public void ForceStop() {
            var settingScheduler = _schedulerController.Value.GetSchedulerByTask("SCHEDULE_TASK_UPDATE_SERVERS");
            var schedulers = _schedulerController.Value.GetSchedulersByTask("SCHEDULE_TASK_UPDATE_SERVERS_BY_SCHEDULED_TIME");

            // Only tasks currently in Processing status are stopped. Queued or finished tasks with
            // these names are left alone.
            var tasks = _taskController.Value.GetProcessTasks(BackgroundTaskStatus.Processing).Where(t => t.TaskName == "UPDATE_SERVER_WITH_SCHEDULER" || t.TaskName == "SCHEDULE_TASK_UPDATE_SERVERS" || t.TaskName == "UpgradeServerByScheduledTimeTask");
            foreach (var task in tasks) {
                _taskManager.Value.Write(task.Guid, "Forcibly stopped");
                _taskManager.Value.StopTask(task.TaskId);
            }

            if (settingScheduler != null) {
                _schedulerController.Value.DeleteSchedule(settingScheduler.ScheduleId);
            }

            if (schedulers.Count > 0) {
                // Of the scheduled-time update schedules, only the first one-time schedule is
                // deleted and only the first recurring one is stopped. Any further matches are
                // left as they are.
                var scheduler = schedulers.FirstOrDefault(s => s.ScheduleType == ScheduleType.OneTime);
                if (scheduler != null) {
                    _schedulerController.Value.DeleteSchedule(scheduler.ScheduleId);
                }
                var recyclingScheduler = schedulers.FirstOrDefault(s => s.ScheduleType != ScheduleType.OneTime);
                if (recyclingScheduler != null) {
                    _schedulerController.Value.StopSchedule(recyclingScheduler.ScheduleId);
                }
            }

            // Both flags are written as the strings "0" and "1", the same encoding the other
            // maintenance getters return.
            SetIsSchedulerUpdating("0");
            SetNeedUpdateDashboard("1");
        }

        /// <summary>
        /// Requires Master. It refuses with an exception while a SCHEDULE_TASK_UPDATE_SERVERS
        /// schedule still exists, so two updates cannot be queued together. It then schedules a
        /// one-time update and records the maintenance preference for the scheduler.
        /// </summary>
        public void Upgrade(string serverIds, bool autoDisableMaintenance) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) return;

            var schedulers = new List<ScheduleInfo>();
            schedulers.FillCollectionFromDataSet(_schedulerController.Value.GetSchedules(1));
            if (schedulers.Any(s => s.TaskId == "SCHEDULE_TASK_UPDATE_SERVERS")) {
                throw new Exception("Previous update has not finished yet. Please wait or remove corresponding Scheduler Task.");
            }
            UpgradeAddTask(serverIds);
            // we need to say to the core, that there are no NOT compleeted update so far
            SetIsSchedulerUpdating("0");
            // we need to say to scheduler that we want to auto disable/enable maintenance
            SetIsMaintenanceAutoDisabled(autoDisableMaintenance ? "1" : "0");

            // On Azure the deployment is also told to update, in addition to the scheduled task.
            if (AzureDeploy.Instance.IsAzure()) {
                AzureDeploy.Instance.Update(ServerTypes.Continuously);
            }
        }

        /// <summary>
        /// Passes the caller's server id list through unchanged as the SERVER_ID parameter of a
        /// OneTime schedule owned by user 1. The parameter is typed Numeric, but the value stays
        /// the caller's string.
        /// </summary>
        private void UpgradeAddTask(string serverId) {
            _organizationController.Value.AddScheduleTask(1, "SCHEDULE_TASK_UPDATE_SERVERS", "Update servers", "OneTime",
                new ScheduleTaskParameterInfo() {
                    TaskId = "SCHEDULE_TASK_UPDATE_SERVERS",
                    DataType = ScheduleTaskParameterType.Numeric,
                    ParameterId = "SERVER_ID",
                    ParameterValue = serverId,
                });
        }

        /// <summary>
        /// Collects up to four log blocks for the latest update: the scheduler run for "Update
        /// servers" with its per-server task, then the scheduled-time run with its task. A
        /// per-server block is included only if it started no earlier than its loader block. A pair
        /// whose loader has no log contributes nothing.
        /// </summary>
        public TaskLogDetails[] GetLastUpdateLog() {
            var backgrounds = _taskController.Value.GetTasks();

            var loaderTask = GetLastBackgroundTask(backgrounds, "RUN_SCHEDULE", "Update servers");
            var serverTask = GetLastBackgroundTask(backgrounds, "UPDATE_SERVER_WITH_SCHEDULER", "");
            var loaderLog = GetLastAutidLog("SCHEDULER", "RUN_SCHEDULE", "Update servers");
            var serverLog = GetLastAutidLog("SYSTEM", "UPDATE_SERVER_WITH_SCHEDULER", "");

            var loaderDetail = GetLog(loaderTask, loaderLog, "Start update remote servers");
            var serverDetail = GetLog(serverTask, serverLog, "Start update a machine with the Scheduler");
            var result = new List<TaskLogDetails>();
            if (loaderDetail != null) {
                result.Add(loaderDetail);
                // The start date comparison drops a server log left over from an older run when
                // the latest loader run never reached a server.
                if (serverDetail != null && serverDetail.StartDate >= loaderDetail.StartDate) {
                    result.Add(serverDetail);
                }
            }

            loaderTask = GetLastBackgroundTask(backgrounds, "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            serverTask = GetLastBackgroundTask(backgrounds, "UpgradeServerByScheduledTimeTask", "");
            loaderLog = GetLastAutidLog("SCHEDULER", "RUN_SCHEDULE", "UpgradeServerByScheduledTimeTask");
            serverLog = GetLastAutidLog("SYSTEM", "UpgradeServerByScheduledTimeTask", "");

            loaderDetail = GetLog(loaderTask, loaderLog, "Start update remote servers");
            serverDetail = GetLog(serverTask, serverLog, "Start update a machine with the Scheduler");
            if (loaderDetail != null) {
                result.Add(loaderDetail);
                if (serverDetail != null && serverDetail.StartDate >= loaderDetail.StartDate) {
                    result.Add(serverDetail);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Picks the most recent task matching both name and item name. Tasks with a future
        /// StartDate are skipped, and null is returned when nothing matches.
        /// </summary>
        private BackgroundTask GetLastBackgroundTask(List<BackgroundTask> backgrounds, string taskName, string itemName) {
            return backgrounds
                    .Where(b => b.TaskName == taskName && b.ItemName == itemName)
                    .Where(b => b.StartDate <= DateTime.Now)
                    .OrderByDescending(b => b.StartDate)
                    .FirstOrDefault();
        }

        /// <summary>
        /// Searches the audit log from the start of the day three days ago up to now, newest first
        /// by "L.StartDate DESC". The result's first table carries a count in its first cell, and
        /// the second table's first row holds the record's key, used to load the full record.
        /// </summary>
        private LogRecord GetLastAutidLog(string sourceName, string taskName, string itemName) {
            var dsLogs = AuditLog.GetAuditLogRecordsPaged(_securityContext.Value.User.UserId, 0, 0, itemName, DateTime.Today.AddDays(-3), DateTime.Now,
                    sourceName, taskName, 0, 0, "L.StartDate DESC", 0, 1, true, true, true, false,
                    _dataProvider.Value, _securityContext.Value);

            // A count of zero means no matching record in that window, so null is returned before
            // the second table is read.
            if ((int)dsLogs.Tables[0].Rows[0][0] == 0) return null;

            return AuditLog.GetAuditLogRecord(dsLogs.Tables[1].Rows[0][0].ToString(), _dataProvider.Value);
        }

        /// <summary>
        /// Chooses whichever source started later. An audit record wins when there is no background
        /// task or when it is newer; a background task wins when there is no audit record or when
        /// it is newer. When both are null, or both share the same StartDate, the method returns
        /// null.
        /// </summary>
        private TaskLogDetails GetLog(BackgroundTask backTask, LogRecord auditLog, string preText) {
            if ((backTask == null && auditLog != null) || (backTask != null && auditLog != null && auditLog.StartDate > backTask.StartDate)) {
                return new TaskLogDetails {
                    StartDate = auditLog.StartDate,
                    PreText = $"{auditLog.StartDate} - {preText}",
                    ExecutionLog = auditLog.ExecutionLog
                };
            }

            if ((backTask != null && auditLog == null) || (backTask != null && auditLog != null && backTask.StartDate > auditLog.StartDate)) {
                // A background task's log entries are loaded only when that task is chosen, then
                // formatted into the same execution-log text shape that audit records carry.
                backTask.Logs = _taskController.Value.GetLogs(backTask, backTask.StartDate);
                var executionLog = _taskManager.Value.FormatExecutionLog(backTask);
                return new TaskLogDetails {
                    StartDate = backTask.StartDate,
                    PreText = $"{backTask.StartDate} - {preText}",
                    ExecutionLog = executionLog
                };
            }
            return null;
        }

        /// <summary>
        /// Requires Master. It adopts the caller's task Guid so that every Write lands in that
        /// task. Server id 0 upgrades this server directly, a target reporting version "1.0…" takes
        /// a dedicated upgrade path, and any other server is upgraded in the background and polled
        /// for up to 15 minutes.
        /// </summary>
        public void DoUpgrade(int serverId, string serverName, Guid guid, string version) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) return;

            _taskManager.Value.Guid = guid;

            var endTime = DateTime.Now.AddMinutes(15);
            _taskManager.Value.Write("Start updating " + serverName + ". Timeout time: " + endTime.ToLongTimeString());
            try {
                if (serverId == 0) {
                    UpgradeHelper.UpgradeServer(GetProxySettings());
                } else {
                    // Servers whose version string starts with "1.0" go through the dedicated 1.1
                    // upgrade call, authenticated with the stored server password. The method
                    // returns right after it, without polling and without writing "finished".
                    if (version != null && version.StartsWith("1.0")) {
                        var serverInfo = _serverController.Value.GetServerByIdInternal(serverId);
                        var console = new ServerInfo {
                            EnviromentHelper = new ApiEnviromentHelper(serverInfo.ServerUrl)
                        };
                        console.UpgradeServerTo1p1(GetProxySettings(), serverInfo.Password);
                        return;
                    }

                    var coreProxy = new CoreEsToServerProxy.Proxy.ServiceProvider();
                    // Two proxies are initialized for the same server id: one performs the upgrade
                    // and the other reads the server version, so the version can be polled while
                    // the upgrade call is still running.
                    ServiceProviderProxy.ServerInit(_apiEnviromentHelper, _serverController.Value, coreProxy, serverId);
                    var autProxy = new CoreEsToServerProxy.Proxy.AutoDiscovery();
                    ServiceProviderProxy.ServerInit(_apiEnviromentHelper, _serverController.Value, autProxy, serverId);
                    var lastVersion = autProxy.GetServerVersion();
                    // The upgrade runs on a pool thread, and this thread only observes it. A fault
                    // is logged but does not end the loop; only a changed version or the timeout
                    // does.
                    var task = Task.Run(() => coreProxy.UpgradeServer(ServerTypes.Server));
                    while (true) {
                        // Sleeps one minute before each check, so the 15-minute deadline allows at
                        // most about 15 polls. A version change is noticed up to a minute late.
                        System.Threading.Thread.Sleep(TimeSpan.FromMinutes(1));

                        if (endTime < DateTime.Now) {
                            _taskManager.Value.WriteWarning("Server " + serverName + " update was timed out.");
                            break;
                        }

                        try {
                            if (task.IsFaulted) {
                                _taskManager.Value.WriteError(task.Exception, "Server " + serverName + " has error on update.");
                            }
                            var currentVersion = autProxy.GetServerVersion();
                            // An unchanged version means the upgrade is still pending, and the
                            // loop continues. Any different value, including a lower one, is
                            // reported as a successful update.
                            if (lastVersion == currentVersion) {
                                _taskManager.Value.Write($"Server {serverName} version still {lastVersion} (status: {task.Status}).");
                                continue;
                            }
                            _taskManager.Value.Write("Server " + serverName + " was successfully updated from " + lastVersion + " to " + currentVersion + " version. Task was stopped by code.");
                            break;
                        } catch (Exception e) {
                            _taskManager.Value.Write("Server " + serverName + " failed to get version number during installation. Last version was " + lastVersion + ". " + e.Message);
                        }
                    }
                    _taskManager.Value.Write("Server " + serverName + " finished.");
                }
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex, "Server " + serverName + " failed to update. See CYNEDEXInstallation.log.txt for more details (please find it by the file search)");
            }
        }

        /// <summary>
        /// Reads the SchedulerUpdated flag and returns "0" when it was never set. The maintenance
        /// getters in this group all follow this pattern with their own keys.
        /// </summary>
        public string GetIsSchedulerUpdating() {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            return string.IsNullOrEmpty(settings?["SchedulerUpdated"]) ? "0" : settings["SchedulerUpdated"];
        }

        /// <summary>
        /// Reads the whole MaintenanceSettings group and writes it back with one key changed, so
        /// the group's other keys are kept. The write needs a Master caller, otherwise the negative
        /// check code is returned and nothing is stored.
        /// </summary>
        public int SetIsSchedulerUpdating(string isUpdated) {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["SchedulerUpdated"] = isUpdated;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        /// <summary>
        /// Returns an empty string to non-Master callers. Server id 0 reads this machine's
        /// installation log; any other id asks that server through a proxy.
        /// </summary>
        public string GetInstallationLog(int serverId) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) return "";
            try {
                if (serverId == 0) return UpgradeHelper.GetInstallationLog();
                {
                    var proxy = new CoreEsToServerProxy.Proxy.ServiceProvider();
                    ServiceProviderProxy.ServerInit(_apiEnviromentHelper, _serverController.Value, proxy, serverId);
                    return proxy.GetInstallationLog();
                }
            } catch (Exception ex) {
                // Any failure, local or remote, is rethrown with the server id in the message and
                // the original exception kept as inner.
                throw new Exception(string.Format("Can not get log file (Server Id: {0}). Error: {1}.", serverId, ex.Message), ex);
            }
        }

        public bool CheckHasCryptoKeyForUpgrade() {
            // True only when a crypto key is configured and it is not equal to that one literal
            // value.
            return !Core.Settings.Security.CryptoKey.IsNullOrEmpty() && Core.Settings.Security.CryptoKey != "1234567890";
        }


        /// <summary>
        /// Reads through the five-second cache and falls back to MaintenanceSettings on a miss. An
        /// absent or empty Mode means Disabled, and any other value is parsed by enum name. Cache
        /// errors are swallowed on both the read and the store, so a failing cache only costs a
        /// database read.
        /// </summary>
        public MaintenanceMode GetMaintenanceMode() {
            try {
                if (_memoryCache.TryGetValue(MAINTENANCE_CACHE_KEY, out MaintenanceMode current)) {
                    return current;
                }
            } catch (Exception ex) { }

            var result = MaintenanceMode.Disabled;
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            if (!string.IsNullOrEmpty(settings?["Mode"])) {
                // Enum.Parse throws for a stored string that names no MaintenanceMode member. That
                // exception propagates, because this parse is outside the try blocks.
                result = (MaintenanceMode)Enum.Parse(typeof(MaintenanceMode), settings["Mode"]);
            }

            try {
                // An absolute five-second lifetime, so a mode changed by another process is seen
                // here within five seconds.
                _memoryCache.Set(MAINTENANCE_CACHE_KEY, result, TimeSpan.FromSeconds(MAINTENANCE_CACHE_TIMEOUT));
            } catch (Exception ex) { }
            return result;
        }

        public int SetMaintenanceMode(MaintenanceMode mode) {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["Mode"] = mode.ToString();
            var result = SetSystemSettings("MaintenanceSettings", settings);
            try {
                // Dropping the cached entry makes the next GetMaintenanceMode in this process read
                // the new mode at once. The entry is dropped even when the Master check refused
                // the write, which only costs a reread.
                _memoryCache.Remove(MAINTENANCE_CACHE_KEY);
            } catch (Exception ex) { }
            return result;
        }

        public string GetIsMaintenanceAutoDisabled() {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            return string.IsNullOrEmpty(settings?["AutoDisableMode"]) ? "0" : settings["AutoDisableMode"];
        }

        public int SetIsMaintenanceAutoDisabled(string isAutoDisabled) {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["AutoDisableMode"] = isAutoDisabled;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public string GetNeedUpdateDashboard() {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            return string.IsNullOrEmpty(settings?["NeedUpdateDashboard"]) ? "0" : settings["NeedUpdateDashboard"];
        }

        public int SetNeedUpdateDashboard(string needUpdate) {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["NeedUpdateDashboard"] = needUpdate;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public int SetIsCompleteEmailSent(string isCompleteEmailSent) {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            settings["IsCompleteEmailSent"] = isCompleteEmailSent;
            return SetSystemSettings("MaintenanceSettings", settings);
        }

        public string GetIsCompleteEmailSent() {
            var settings = GetSystemSettingsInternal("MaintenanceSettings", true);
            return string.IsNullOrEmpty(settings?["IsCompleteEmailSent"]) ? "0" : settings["IsCompleteEmailSent"];
        }

        /// <summary>
        /// The whole proxy configuration is stored serialized under the single key "Value". Because
        /// that key does not contain "password", the settings layer leaves it alone, and the
        /// embedded password is decrypted explicitly here. A missing value yields a default
        /// ProxySettings.
        /// </summary>
        public ProxySettings GetProxySettings() {
            var settings = GetSystemSettingsInternal("ProxySettings", true);
            if (string.IsNullOrEmpty(settings?["Value"])) {
                return new ProxySettings();
            }

            var value = ObjectUtils.Deserialize<ProxySettings>(settings["Value"]);
            value.Password = CryptoUtils.Decrypt(value.Password, this);
            return value;
        }

        /// <summary>
        /// Validation applies only when the proxy is enabled. It returns -3500 for an empty
        /// address, -3501 for an address that is not an absolute URI, and -3502 or -3503 when
        /// credentials are on but the user name or password is empty. A disabled proxy is stored
        /// without these checks.
        /// </summary>
        public int SetProxySettings(ProxySettings proxySettings) {
            if (proxySettings.Enabled) {
                if (string.IsNullOrEmpty(proxySettings.Address)) {
                    return -3500;
                } else {
                    if (!Uri.IsWellFormedUriString(proxySettings.Address, UriKind.Absolute)) {
                        return -3501;
                    }
                    if (proxySettings.UseCredentials) {
                        if (string.IsNullOrEmpty(proxySettings.UserName)) {
                            return -3502;
                        }
                        if (string.IsNullOrEmpty(proxySettings.Password)) {
                            return -3503;
                        }
                    }
                }
            }

            // A password of exactly six spaces means "keep the stored password". It is only
            // honoured if the user name is unchanged, otherwise -3504 is returned, so a kept
            // password cannot be paired with a different account.
            if (proxySettings.Password == "      ") {
                var oldSettings = GetProxySettings();
                if (proxySettings.UserName != oldSettings.UserName) {
                    return -3504;
                }
                proxySettings.Password = oldSettings.Password;
            }

            // The password is encrypted inside the object before serialization, which pairs with
            // the explicit Decrypt in GetProxySettings.
            proxySettings.Password = CryptoUtils.Encrypt(proxySettings.Password, this);
            var settings = GetSystemSettingsInternal("ProxySettings", true);
            settings["Value"] = ObjectUtils.Serialize(proxySettings);
            return SetSystemSettings("ProxySettings", settings);
        }

        public bool MasterKeyExists() {
            return SecurityDataProvider.MasterKeyExists();
        }

        public bool IsMasterKeyEncryptedByServer() {
            return SecurityDataProvider.IsMasterKeyEncryptedByServer();
        }

        public int IsSQLEncryptionConverted() {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            // Returns 0 when the flag was never set; otherwise the stored text is parsed as an
            // integer. ConvertEncrypteds sets it to 1 after a successful conversion.
            return string.IsNullOrEmpty(settings?["SQLEncryptionEnabled"]) ? 0 : Convert.ToInt32(settings["SQLEncryptionEnabled"]);
        }

        public int SetSQLEncryptionConverted(int enable) {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["SQLEncryptionEnabled"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Requires Master and returns silently otherwise. Failures are logged in a
        /// CREATE_MASTER_KEY task and rethrown, and the task completes either way.
        /// </summary>
        public void CreateMasterKey(string password) {
            if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) return;
            _taskManager.Value.StartTask("SYSTEM", "CREATE_MASTER_KEY");

            try {
                SecurityDataProvider.CreateMasterKey(password);
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Null is encrypted as the empty string, and the encrypted bytes are returned as Base64.
        /// Decrypt expects exactly that format.
        /// </summary>
        public string Encrypt(string str) {
            try {
                return Convert.ToBase64String(SecurityDataProvider.Encrypt(str ?? ""));
            } catch (Exception ex) {
                // On failure, a task is opened only to record the error, with the input masked as
                // "***", and the exception is then rethrown to the caller.
                _taskManager.Value.StartTask("SYSTEM", "SQL_ENCRYPT");
                _taskManager.Value.WriteParameter("str", "***");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        public string Decrypt(string str) {
            string origStr;
            origStr = str ?? "";
            byte[] bytes;
            try {
                // Input that is not valid Base64 is returned unchanged, so values never encrypted
                // this way pass through. Null comes back as the empty string.
                bytes = Convert.FromBase64String(origStr);
            } catch {
                return origStr;
            }

            try {
                return SecurityDataProvider.Decrypt(bytes);
            } catch (Exception ex) {
                _taskManager.Value.StartTask("SYSTEM", "SQL_DECRYPT");
                _taskManager.Value.WriteParameter("str", "***");
                _taskManager.Value.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// The big-data variants hand strings straight to the data provider, with no Base64 step
        /// here. Null becomes the empty string on encrypt, but is passed through as is on decrypt.
        /// </summary>
        public string EncryptBigData(string str) {
            try {
                return SecurityDataProvider.EncryptBigData(str ?? "");
            } catch (Exception ex) {
                _taskManager.Value.StartTask("SYSTEM", "SQL_ENCRYPT_BIG");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        public string DecryptBigData(string str) {
            try {
                return SecurityDataProvider.DecryptBigData(str);
            } catch (Exception ex) {
                _taskManager.Value.StartTask("SYSTEM", "SQL_DECRYPT_BIG");
                _taskManager.Value.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Re-encrypts every stored ciphertext from the CryptoUtils scheme to the SQL-side scheme
        /// in one provider call. The converted flag is set only after that call returns, so a
        /// failure leaves the flag unset.
        /// </summary>
        public void ConvertEncrypteds() {
            try {
                var passwords = SecurityDataProvider.GetAllEncrypteds();
                SecurityDataProvider.ConvertEncrypteds(CreateDictionaryTable(passwords));
                SetSQLEncryptionConverted(1);
            } catch (Exception ex) {
                _taskManager.Value.StartTask("SYSTEM", "SQL_CONVERT_ENCRYPTEDS");
                _taskManager.Value.WriteError(ex, "If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)");
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Builds a two-column mapping table of old ciphertext to new ciphertext. Each row decrypts
        /// with CryptoUtils and re-encrypts with this class's Encrypt. A duplicate old ciphertext
        /// yields duplicate rows.
        /// </summary>
        private DataTable CreateDictionaryTable(List<OldEncryptedPasswords> originals) {
            var dictionary = new DataTable();
            dictionary.Columns.Add("Original", typeof(string));
            dictionary.Columns.Add("NewPass", typeof(string));
            foreach (var orig in originals) {
                var plain = CryptoUtils.Decrypt(orig.Pass, this);
                dictionary.Rows.Add(orig.Pass, Encrypt(plain));
            }

            return dictionary;
        }

        /// <summary>
        /// Backup and the restore operations carry no account check here; each records failures in
        /// its own task and rethrows.
        /// </summary>
        public void BackupMasterKey(string fileName, string password) {
            _taskManager.Value.StartTask("SYSTEM", "BACKUP_MASTER_KEY");
            try {
                SecurityDataProvider.BackupMasterKey(fileName, password);
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword) {
            _taskManager.Value.StartTask("SYSTEM", "RESTORE_MASTER_KEY");
            try {
                SecurityDataProvider.RestoreMasterKey(fileName, decryptPassword, newRecoveryPassword);
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public void RestoreMasterKeyWithPassword(string password) {
            _taskManager.Value.StartTask("SYSTEM", "RESTORE_MASTER_KEY_WITH_PASSWORD");

            try {
                SecurityDataProvider.RestoreMasterKeyWithPassword(password);
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public void ResetRecoveryPassword(string oldPassword, string newPassword) {
            _taskManager.Value.StartTask("SYSTEM", "RESET_MASTER_KEY_PASSWORD");

            try {
                // The old password is verified before the reset. If verification throws,
                // ResetRecoveryPassword is never called and the error is logged and rethrown.
                SecurityDataProvider.VerifyRecoveryPassword(oldPassword);
                SecurityDataProvider.ResetRecoveryPassword(oldPassword, newPassword);
            } catch (Exception ex) {
                _taskManager.Value.WriteError(ex);
                throw;
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public int SetMoreFieldsEncrypted(int enable) {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["MoreFieldsEncrypted"] = enable.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        public bool IsMoreFieldsEncrypted() {
            // Only the exact string "1" from the provider counts as encrypted. Note that
            // SetMoreFieldsEncrypted writes to SecuritySettings, while this reads from the data
            // provider directly.
            return SecurityDataProvider.IsMoreFieldsEncrypted() == "1";
        }

        /// <summary>
        /// Queues a one-time SCHEDULE_TASK_ENCRYPT_DATABASE schedule for user 1 and refuses while
        /// one already exists. The task is started before the account check, so a refused caller
        /// still gets a completed, empty task.
        /// </summary>
        public void EncryptMoreFields() {
            try {
                _taskManager.Value.StartTask("SYSTEM", "SQL_CONVERT_MORE_ENCRYPTEDS");

                if (_securityContext.Value.CheckAccount(DemandAccount.Master) < 0) return;

                var schedulers = new List<ScheduleInfo>();
                schedulers.FillCollectionFromDataSet(_schedulerController.Value.GetSchedules(1));
                if (schedulers.Any(s => s.TaskId == "SCHEDULE_TASK_ENCRYPT_DATABASE")) {
                    throw new Exception("Previous encryption has not finished yet. Please wait or remove corresponding Scheduler Task (SCHEDULE_TASK_ENCRYPT_DATABASE).");
                }

                _organizationController.Value.AddScheduleTask(1, "SCHEDULE_TASK_ENCRYPT_DATABASE", "Encrypt database fields", "OneTime");
            } catch (Exception ex) {
                // WriteError returns the exception to throw, so the logged error is what the
                // caller receives.
                throw _taskManager.Value.WriteError(ex);
            } finally {
                _taskManager.Value.CompleteTask();
            }
        }

        public bool AreAllPasswordsSalted() {
            return SecurityDataProvider.AreAllPasswordsSalted();
        }

        public int GetPasswordHashLength() {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            // Defaults to 64 when no length has been stored.
            return string.IsNullOrEmpty(settings?["PasswordHashLength"]) ? 64 : Convert.ToInt32(settings["PasswordHashLength"]);
        }

        public int SetPasswordHashLength(int length) {
            var settings = GetSystemSettingsInternal("SecuritySettings", true);
            settings["PasswordHashLength"] = length.ToString();
            return SetSystemSettings("SecuritySettings", settings);
        }

        /// <summary>
        /// Hashes every unsalted user's password with the configured hash length. The user list is
        /// taken with id 1 added explicitly. A user that already has a salt is skipped, and a
        /// failure for one user is logged without stopping the others.
        /// </summary>
        public void SaltAllPasswords() {
            _taskManager.Value.StartTask("USER", "SALT_ALL_PASSWORDS");
            var users = _userController.Value.GetUsers(1, true, true);
            users.Add(new UserInfo { UserId = 1 });
            var length = GetPasswordHashLength();

            foreach (var user in users) {
                try {
                    _taskManager.Value.Write($"User: {user.UserName}, UserId: {user.UserId}");

                    var userInfo = _userController.Value.GetUserInternally(user.Id);

                    if (!string.IsNullOrEmpty(userInfo.Salt)) {
                        _taskManager.Value.Write($"User is already salted");
                        continue;
                    }

                    // The stored Password value is fed to CreatePasswordHash, and the resulting
                    // hash and new salt are written together. After this the user reads as salted
                    // on any later run.
                    var password = CryptoUtils.CreatePasswordHash(userInfo.Password, length);
                    _dataProvider.Value.ChangeUserPassword(user.Id, user.Id, password.PasswordHash, password.Salt);
                } catch (Exception ex) {
                    _taskManager.Value.WriteError(ex);
                }
            }
            _taskManager.Value.CompleteTask();
        }
    }
}
