/*
 * Reads the run's sync options by name from the scheduler's top task through
 * ScheduleTaskParametersHelper and echoes each one to the task log. It then packs them, together
 * with the package id and the top task itself, into one ConnectWiseSyncTaskInputDataModel and
 * awaits the ConnectWise sync logic once. Parameters are read and logged before the sync starts,
 * so the log records the options even when the sync later throws. Cancellation propagates to the
 * caller. Any other exception is written to the task log and swallowed. The closing log line is
 * written in every case.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	/// <summary>
	/// Scheduled task (SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC) that reads the ConnectWise sync
	/// options from the task's parameters, logs them, and passes them to the sync logic for the
	/// task's package.
	/// </summary>
	public class ConnectWiseIncidentsSyncTask : SchedulerTask
	{
		/// <summary>
		/// Sync logic that receives the assembled input model; it is reached through Value only
		/// inside DoWorkAsync.
		/// </summary>
		private readonly Defer<IConnectWiseSyncTaskLogic> _connectWiseSyncTaskLogic;
		/// <summary>
		/// Supplies TopTask, whose parameters and PackageId drive the run, and receives every log
		/// line and error written by this task.
		/// </summary>
		private readonly ITaskManager _taskManager;

		/// <summary>
		/// Only stores the dependencies; all parameter reading happens per run in DoWorkAsync, so
		/// parameter changes apply to the next run without rebuilding the task.
		/// </summary>
		public ConnectWiseIncidentsSyncTask(
			ITaskManager taskManager,
			Defer<IConnectWiseSyncTaskLogic> connectWiseSyncTaskLogic)
		{
			_taskManager = taskManager;
			_connectWiseSyncTaskLogic = connectWiseSyncTaskLogic;
		}

		public override async Task DoWorkAsync()
		{
			// Paired with the End line in the finally block, so the log always shows where this
			// run began and ended, whether it succeeds, fails or is cancelled.
			_taskManager.Write("Start ConnectWiseSyncTask");

			try
			{
				// The same topTask object is read for parameters here and is later passed whole as
				// TopTask and as the source of PackageId in the input model.
				var topTask = _taskManager.TopTask;
				topTask.ItemName.SetItemName(_taskManager);
				// Lookups are by string key, so each key must match the name under which the
				// task's parameter is stored and the one written to the log below; a typo in one
				// place only changes that place.
				var disableSyncIncidents = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_INCIDENTS", _taskManager);
				var disableSyncSecurityRecommendations = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_SECURITY_RECOMMENDATIONS", _taskManager);
				var disableSyncContacts = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_CONTACTS", _taskManager);
				// The only text option; its value is logged and passed on as read, with no check
				// here for an empty value.
				var emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager);
				var disableSyncRiskyUsers = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_RISKY_USERS", _taskManager);
				var disableSyncRiskySignIns = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_RISKY_SIGNINS", _taskManager);
				var disableSyncRiskDetections = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_RISK_DETECTIONS", _taskManager);
				var disableSyncExpiringAppleCertificates = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_EXPIRING_APPLE_CERTIFICATES", _taskManager);
				var disableSyncExpiringAppleVppTokens = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS", _taskManager);
				var disableSyncSecurityComplianceBaselinePolicy = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_SECURITY_COMPLIANCE_BASELINE_POLICY", _taskManager);
				var syncContactsMarkNotMatchedAsInactive = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE", _taskManager);
				// Stored in the model as SelectedUserId rather than under a name matching the
				// parameter key.
				var userId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "USER_ID", _taskManager);
				var testMode = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "TEST_MODE", _taskManager);
				var disableAllNotifications = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_ALL_NOTIFICATIONS", _taskManager);
				var disableSyncEmailSecurityAlerts = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_EMAIL_SECURITY_ALERTS", _taskManager);
				var disableSyncDomainsDkimSignature = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE", _taskManager);
				var addNewSitesFromCw = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "ADD_NEW_SITES_FROM_CW", _taskManager);
				var addNewSitesFromCwWithActiveContactOnly = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "ADD_NEW_SITES_FROM_CW_WITH_ACTIVE_CONTACT_ONLY", _taskManager);
				var disableSyncDomainsDkimRecordsDoesNotExist = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_DOMAINS_DKIM_RECORDS_DOES_NOT_EXIST", _taskManager);
				var disableSyncDomainsSpfRecordsDoesNotExist = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_DOMAINS_SPF_RECORDS_DOES_NOT_EXIST", _taskManager);
				var disableSyncDomainsDmarcRecordsDoesNotExist = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_DOMAINS_DMARC_RECORDS_DOES_NOT_EXIST", _taskManager);
				var disableEmptyNotifications = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_EMPTY_NOTIFICATIONS", _taskManager);
				// The only lookup given an explicit fallback, 7, so a run without this parameter
				// should request incidents from the last 7 days; USER_ID's read passes no such
				// value. The local starts with a capital letter because it mirrors the model
				// property it fills.
				var GetIncidentsWithinLastXDays = ScheduleTaskParametersHelper.GetIntParameter(topTask, "GET_INCIDENTS_WITHIN_LAST_X_DAYS", _taskManager, 7);
				var notEscalateAfterHours = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "NOT_ESCALATE_AFTER_HOURS", _taskManager);
				// Feeds DisableSyncDomainsWithNonCompliantDmarcRecord; the model property name
				// carries an extra Record suffix that the key lacks.
				var disableSyncDomainsWithNonCompliantDmarc = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_DOMAINS_WITH_NON_COMPLIANT_DMARC", _taskManager);
				var disableSyncGlobalAdminsWithoutMfa = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA", _taskManager);

				// Logs every option before the sync runs, so a failed or cancelled run still shows
				// which options it used; the log order differs from the read order but covers the
				// same keys.
				_taskManager.WriteParameter("DISABLE_SYNC_INCIDENTS", disableSyncIncidents);
				_taskManager.WriteParameter("DISABLE_SYNC_SECURITY_RECOMMENDATIONS", disableSyncSecurityRecommendations);
				_taskManager.WriteParameter("DISABLE_SYNC_CONTACTS", disableSyncContacts);
				_taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);
				_taskManager.WriteParameter("DISABLE_SYNC_RISKY_USERS", disableSyncRiskyUsers);
				_taskManager.WriteParameter("DISABLE_SYNC_RISKY_SIGNINS", disableSyncRiskySignIns);
				_taskManager.WriteParameter("DISABLE_SYNC_RISK_DETECTIONS", disableSyncRiskDetections);
				_taskManager.WriteParameter("DISABLE_SYNC_EXPIRING_APPLE_CERTIFICATES", disableSyncExpiringAppleCertificates);
				_taskManager.WriteParameter("DISABLE_SYNC_EXPIRING_APPLE_VPP_TOKENS", disableSyncExpiringAppleVppTokens);
				_taskManager.WriteParameter("DISABLE_SYNC_SECURITY_COMPLIANCE_BASELINE_POLICY", disableSyncSecurityComplianceBaselinePolicy);
				_taskManager.WriteParameter("SYNC_CONTACTS_MARK_NOT_MATCHED_AS_INACTIVE", syncContactsMarkNotMatchedAsInactive);
				_taskManager.WriteParameter("USER_ID", userId);
				_taskManager.WriteParameter("TEST_MODE", testMode);
				_taskManager.WriteParameter("DISABLE_ALL_NOTIFICATIONS", disableAllNotifications);
				_taskManager.WriteParameter("DISABLE_SYNC_EMAIL_SECURITY_ALERTS", disableSyncEmailSecurityAlerts);
				_taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", notEscalateAfterHours);
				_taskManager.WriteParameter("DISABLE_SYNC_DOMAINS_DKIM_SIGNATURE", disableSyncDomainsDkimSignature);
				_taskManager.WriteParameter("ADD_NEW_SITES_FROM_CW", addNewSitesFromCw);
				_taskManager.WriteParameter("ADD_NEW_SITES_FROM_CW_WITH_ACTIVE_CONTACT_ONLY", addNewSitesFromCwWithActiveContactOnly);
				_taskManager.WriteParameter("DISABLE_SYNC_DOMAINS_DKIM_RECORDS_DOES_NOT_EXIST", disableSyncDomainsDkimRecordsDoesNotExist);
				_taskManager.WriteParameter("DISABLE_SYNC_DOMAINS_SPF_RECORDS_DOES_NOT_EXIST", disableSyncDomainsSpfRecordsDoesNotExist);
				_taskManager.WriteParameter("DISABLE_SYNC_DOMAINS_DMARC_RECORDS_DOES_NOT_EXIST", disableSyncDomainsDmarcRecordsDoesNotExist);
				_taskManager.WriteParameter("DISABLE_SYNC_DOMAINS_WITH_NON_COMPLIANT_DMARC", disableSyncDomainsWithNonCompliantDmarc);
				_taskManager.WriteParameter("DISABLE_EMPTY_NOTIFICATIONS", disableEmptyNotifications);
				_taskManager.WriteParameter("GET_INCIDENTS_WITHIN_LAST_X_DAYS", GetIncidentsWithinLastXDays);
				_taskManager.WriteParameter("DISABLE_SYNC_GLOBAL_ADMINS_WITHOUT_MFA", disableSyncGlobalAdminsWithoutMfa);

				// Run is awaited once with every option; nothing after this call uses its result,
				// so all sync behaviour and reporting happen inside the logic.
				await _connectWiseSyncTaskLogic.Value.Run(new ConnectWiseSyncTaskInputDataModel
				{
					PackageId = topTask.PackageId,
					DisableSyncIncidents = disableSyncIncidents,
					DisableSyncSecurityRecommendations = disableSyncSecurityRecommendations,
					DisableSyncContacts = disableSyncContacts,
					EmailAddressToNotify = emailAddressToNotify,
					DisableSyncRiskyUsers = disableSyncRiskyUsers,
					DisableSyncRiskySignIns = disableSyncRiskySignIns,
					DisableSyncRiskDetections = disableSyncRiskDetections,
					DisableSyncExpiringAppleCertificates = disableSyncExpiringAppleCertificates,
					DisableSyncExpiringAppleVppTokens = disableSyncExpiringAppleVppTokens,
					DisableSyncSecurityComplianceBaselinePolicy = disableSyncSecurityComplianceBaselinePolicy,
					SyncContactsMarkNotMatchedAsInactive = syncContactsMarkNotMatchedAsInactive,
					SelectedUserId = userId,
					TestMode = testMode,
					DisableAllNotifications = disableAllNotifications,
					DisableSyncEmailSecurityAlerts = disableSyncEmailSecurityAlerts,
					DisableSyncDomainsDkimSignature = disableSyncDomainsDkimSignature,
					AddNewSitesFromCw = addNewSitesFromCw,
					AddNewSitesFromCwWithActiveContactOnly = addNewSitesFromCwWithActiveContactOnly,
					TopTask = topTask,
					DisableSyncDomainsDkimRecordsDoesNotExist = disableSyncDomainsDkimRecordsDoesNotExist,
					DisableSyncDomainsSpfRecordsDoesNotExist = disableSyncDomainsSpfRecordsDoesNotExist,
					DisableSyncDomainsDmarcRecordsDoesNotExist = disableSyncDomainsDmarcRecordsDoesNotExist,
					DisableSyncDomainsWithNonCompliantDmarcRecord = disableSyncDomainsWithNonCompliantDmarc,
					DisableEmptyNotifications = disableEmptyNotifications,
					GetIncidentsWithinLastXDays = GetIncidentsWithinLastXDays,
					NotEscalateAfterHours = notEscalateAfterHours,
					DisableSyncGlobalAdminsWithoutMfa = disableSyncGlobalAdminsWithoutMfa
				});
			}
			catch (OperationCanceledException)
			{
				// Rethrown so the scheduler sees the run as cancelled rather than failed; the
				// finally block still writes the End line first.
				throw;
			}
			catch (Exception ex)
			{
				// Other exceptions are written to the task log and not rethrown, so DoWorkAsync
				// completes normally and callers get no exception from a failed sync.
				_taskManager.WriteError(ex);
			}
			finally
			{
				// Runs after success, after a logged error and while a cancellation propagates.
				_taskManager.Write("End ConnectWiseSyncTask");
			}
		}
	}
}
