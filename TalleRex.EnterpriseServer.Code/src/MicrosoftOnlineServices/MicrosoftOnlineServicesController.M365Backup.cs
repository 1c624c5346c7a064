/*
 * Runs the Microsoft 365 Backup operations for one organization item: restores, restore-session
 * reads, takeover progress and resume, billing policy, service enablement, policy reactivation and
 * notification enrolment. Each call resolves the tenant's provider and settings through
 * GetMicrosoftOnlineService(out settings, itemId) and forwards to the provider method of the same
 * purpose. Tenant writes, the restores and the preflight check run inside a StartM365BackupTask
 * using block and copy the provider's log into the task log, while the plain reads run without a
 * task. Failures usually come back as result objects carrying a short ErrorMessage, but the role
 * checks throw BusinessErrorException instead. Takeover progress is read from stored organization
 * settings first and then derived from live tenant state, and a derived Verified state is saved so
 * that later reads return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	/// <summary>
	/// Microsoft 365 Backup (Azure Backup for Microsoft 365) orchestration. Operations that
	/// change the tenant run inside a per-organization background task.
	/// </summary>
	public partial class MicrosoftOnlineServicesController
	{
		/// <summary>
		/// Starts a restore from one or more restore points. The role check runs before the try, so
		/// a refusal escapes as an exception, while provider failures come back as a session whose
		/// ErrorMessage is set. A draft session (activate false) is a success that restores nothing
		/// yet.
		/// </summary>
		public M365BackupRestoreSession StartM365BackupRestore(int itemId, string workloadName, string[] restorePointIds, string destinationType, bool activate)
		{
			using (RunningBackgroundTask task = StartM365BackupTask("START_M365_BACKUP_RESTORE", itemId))
			{
				// A null, empty or blank destination counts as in place, and so does "inPlace" in
				// any letter case, such as "INPLACE". Any other value skips the role demand.
				if (string.Equals(destinationType, "inPlace", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(destinationType))
				{
					// Throws BusinessErrorException outside the try, so no session is returned.
					// The using block still disposes the task.
					DemandBackupOffboardingRole("StartM365BackupRestore (in place)", itemId);
				}
				_taskManager.WriteWarning($"StartM365BackupRestore started. OrgItemId={itemId}, Workload={workloadName}, " +
					$"RestorePoints={(restorePointIds != null ? restorePointIds.Length : 0)}, Destination={destinationType}, " +
					$"Activate={activate}");

				// Pre-filled with the workload so the catch path still returns a session that
				// names what was attempted.
				M365BackupRestoreSession session = new M365BackupRestoreSession { Workload = workloadName };
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					// Replaces the placeholder with the provider's session. From here on the log,
					// success flag and draft flag all come from the provider.
					session = service.StartM365BackupRestore(settings, workloadName, restorePointIds, destinationType, activate);
					WriteBackupLog(session.Log);
					_taskManager.Write($"StartM365BackupRestore completed. {session}");

					// A failed session is logged as an error. A successful draft only raises a
					// warning, because activation is a separate step the caller must still take.
					if (!session.Succeeded)
					{
						_taskManager.WriteError("StartM365BackupRestore error: " + session.ErrorMessage);
					}
					else if (session.IsDraft)
					{
						_taskManager.WriteWarning("Restore session " + session.SessionId
							+ " is still a draft, so nothing is being restored. Activate it to start the recovery.");
					}
				}
				catch (Exception ex)
				{
					// Only the short reason goes to the caller. The full exception goes to the
					// task log on the next line.
					session.ErrorMessage = GetShortErrorReason(ex);
					_taskManager.WriteError(ex, $"StartM365BackupRestore failed. OrgItemId={itemId}");
				}
				return session;
			}
		}

		/// <summary>
		/// Plain read with no background task, no logging and no catch, so provider exceptions
		/// reach the caller directly.
		/// </summary>
		public M365BackupRestoreSession GetM365BackupRestoreSession(int itemId, string workloadName, string restoreSessionId)
		{
			OrganizationO365Settings settings;
			var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
			return service.GetM365BackupRestoreSession(settings, workloadName, restoreSessionId);
		}

		/// <summary>
		/// A failed read is still returned, with only a warning logged. Callers must check
		/// Succeeded rather than rely on an exception.
		/// </summary>
		public M365BackupRestoreSessionList GetM365BackupRestoreSessions(int itemId)
		{
			OrganizationO365Settings settings;
			var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
			M365BackupRestoreSessionList list = service.GetM365BackupRestoreSessions(settings);
			if (!list.Succeeded)
			{
				_taskManager.WriteWarning($"GetM365BackupRestoreSessions could not read OrgItemId={itemId}: {list.ErrorMessage}");
			}
			return list;
		}

		/// <summary>
		/// Same flow as StartM365BackupRestore, but for a single restore point narrowed by a prior
		/// search response id. Here both return paths sit inside the try.
		/// </summary>
		public M365BackupRestoreSession StartM365BackupGranularRestore(int itemId, string workloadName, string restorePointId,
			string searchResponseId, string destinationType, bool activate)
		{
			using (StartM365BackupTask("START_M365_BACKUP_GRANULAR_RESTORE", itemId))
			{
				// The same in-place rule applies: a blank destination or "inPlace" in any case
				// requires the privileged role before anything is logged or sent.
				if (string.Equals(destinationType, "inPlace", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(destinationType))
				{
					DemandBackupOffboardingRole("StartM365BackupGranularRestore (in place)", itemId);
				}
				_taskManager.WriteWarning($"StartM365BackupGranularRestore started. OrgItemId={itemId}, Workload={workloadName}, " +
					$"RestorePoint={restorePointId}, SearchResponseId={searchResponseId}, " +
					$"Destination={destinationType}, Activate={activate}");

				M365BackupRestoreSession session = new M365BackupRestoreSession { Workload = workloadName };
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					session = service.StartM365BackupGranularRestore(settings, workloadName, restorePointId, searchResponseId,
						destinationType, activate);
					WriteBackupLog(session.Log);

					// Unlike the full restore, this method does not warn about draft sessions.
					// Success and failure are the only two outcomes it logs.
					if (!session.Succeeded)
					{
						_taskManager.WriteError("StartM365BackupGranularRestore failed: " + session.ErrorMessage);
					}
					else
					{
						_taskManager.Write($"StartM365BackupGranularRestore completed. {session}");
					}
					return session;
				}
				catch (Exception ex)
				{
					// The exception is logged before the session is marked, and the workload-only
					// placeholder is returned with the short reason.
					_taskManager.WriteError(ex, $"StartM365BackupGranularRestore failed. OrgItemId={itemId}");
					session.ErrorMessage = GetShortErrorReason(ex);
					return session;
				}
			}
		}

		/// <summary>
		/// Common tail of the administrative unit writes: persist the provider's log to the
		/// client-visible log, record the outcome, and promote a provider-side failure to an
		/// error so it is not mistaken for a success in the task history.
		/// </summary>
		private M365BackupPolicyChangeResult RecordPolicyChange(string operation, M365BackupPolicyChangeResult result)
		{
			// A null provider result is replaced so the log and outcome steps below always have an
			// object to read, and its message names the operation.
			if (result == null)
			{
				result = new M365BackupPolicyChangeResult { ErrorMessage = operation + " returned nothing." };
			}
			WriteBackupLog(result.Log);
			_taskManager.Write($"{operation} completed. {result}");
			// The overall failure check comes first, so the per-unit count is reported only when
			// the response as a whole succeeded.
			if (!result.Succeeded)
			{
				_taskManager.WriteError(operation + " error: " + result.ErrorMessage);
			}
			else if (result.FailedUnitCount > 0)
			{
				// For example, FailedUnitCount 2 with five UnitChanges logs "2 of 5 unit
				// change(s)" as an error. The result itself is still returned unchanged.
				_taskManager.WriteError($"{operation}: {result.FailedUnitCount} of {result.UnitChanges.Count} unit change(s) "
					+ "were rejected by Graph inside a successful response.");
			}
			return result;
		}

		/// <summary>
		/// Passes only when the account check with both the stand-alone and active flags returns
		/// zero or more and the caller is a global admin. Any other caller gets a logged error and
		/// a thrown BusinessErrorException with code M365BackupServerAdministratorRequired.
		/// </summary>
		private void DemandServerAdministratorAccount(string operation, int itemId)
		{
			// Both conditions must hold: a negative account check or a non-global-admin caller
			// falls through to the refusal below.
			if (_securityContext.CheckAccount(TalleRex.EnterpriseServer.Base.Security.DemandAccount.IsStandAlone | TalleRex.EnterpriseServer.Base.Security.DemandAccount.IsActive) >= 0
				&& _securityContext.IsGlobalAdminAccount())
			{
				return;
			}

			string message = operation + " is irreversible for the customer's Microsoft 365 Backup data and requires "
				+ "the server administrator account. Peer (sub-user) accounts cannot perform it, including peers of "
				+ "the administrator. The operation was refused and nothing was changed.";
			_taskManager.WriteError($"{message} OrgItemId={itemId}");
			throw new BusinessErrorException(new[]
			{
				new BusinessError { Code = "M365BackupServerAdministratorRequired", Message = message },
			});
		}

		/// <summary>
		/// Demand the privileged-role-administrator level; callers below it are refused and
		/// nothing is changed.
		/// </summary>
		private void DemandBackupOffboardingRole(string operation, int itemId)
		{
			// A non-negative result from the account check means the caller meets the
			// privileged-role level. Any negative value falls through to the refusal.
			if (_securityContext.CheckAccount(TalleRex.EnterpriseServer.Base.Security.DemandAccount.IsPrivilegedRoleAdministrator) >= 0)
			{
				return;
			}

			string message = operation + " is irreversible for the customer's Microsoft 365 Backup data and requires "
				+ "an administrator account. The operation was refused and nothing was changed.";
			// The refusal is logged with the item id before throwing, so the task history records
			// it even though the caller only sees the exception.
			_taskManager.WriteError($"{message} OrgItemId={itemId}");
			throw new BusinessErrorException(new[]
			{
				new BusinessError { Code = "M365BackupPrivilegedRoleRequired", Message = message },
			});
		}

		private void WriteBackupLog(ExternalLog log)
		{
			// A null log is skipped. Otherwise the records are copied into the task log under the
			// "M365Backup:" prefix.
			if (log != null)
			{
				_taskManager.Write(log, null, true, "M365Backup:");
			}
		}

		// ------------------------------------------------------------------
		// Service-app onboarding: preflight, takeover resume, billing policy.
		// ------------------------------------------------------------------

		public M365BackupPreflightResult CheckM365BackupPreflight(int itemId)
		{
			// No catch here, so a provider exception propagates after the task is disposed.
			using (StartM365BackupTask("M365_BACKUP_CHECK_PREFLIGHT", itemId))
			{
				OrganizationO365Settings settings;
				var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
				M365BackupPreflightResult result = service.CheckM365BackupPreflight(settings);
				WriteM365BackupTaskLog(result);
				return result;
			}
		}

		/// <summary>
		/// Returns a Verified record straight away without a tenant call. Otherwise it tries the
		/// tenant, and when derivation yields null it falls back to the stored record, which may
		/// itself be null.
		/// </summary>
		public M365BackupTakeoverProgress GetM365BackupTakeoverProgress(int itemId)
		{
			M365BackupTakeoverProgress stored = ReadStoredTakeoverProgress(itemId);

			// A completed takeover is trusted as-is.
			if (stored != null && stored.Stage == M365BackupTakeoverStage.Verified)
			{
				return stored;
			}

			// The recorded outcome may be stale - derive the real progress from the tenant,
			// falling back to the recorded one.
			return DeriveTakeoverProgressFromTenant(itemId, stored) ?? stored;
		}

		/// <summary>
		/// Recorded progress for the organization, or null when nothing is recorded or it
		/// cannot be read.
		/// </summary>
		private M365BackupTakeoverProgress ReadStoredTakeoverProgress(int itemId)
		{
			try
			{
				// Uses the same settings key that SaveDerivedTakeoverProgress writes, so the two
				// must stay in step.
				var stored = _organizationController.Value.GetOrganizationSettings<M365BackupTakeoverProgress>(itemId, "M365BackupTakeoverProgress");
				// Only the returned copy's LastError is shortened for display; nothing is written
				// back here.
				if (stored != null && HasProxyErrorDetails(stored.LastError))
				{
					stored.LastError = ShortenErrorText(stored.LastError);
				}
				return stored;
			}
			catch
			{
				// Any exception, including one from reading or converting the stored settings, is
				// swallowed here.
				return null; // the UI must not fail over this - fall through to the tenant
			}
		}

		/// <summary>
		/// Derives the progress from the tenant. Returns null when the tenant state is
		/// unavailable or read-only (the caller falls back to the recorded state), and the
		/// stored record unchanged when the controller is neither active nor pending
		/// activation. A derived Verified state is saved.
		/// </summary>
		private M365BackupTakeoverProgress DeriveTakeoverProgressFromTenant(int itemId, M365BackupTakeoverProgress stored)
		{
			try
			{
				OrganizationO365Settings settings;
				var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
				// Without settings there is no tenant to ask, so null sends the caller back to the
				// stored record.
				if (settings == null)
				{
					return null;
				}

				M365BackupServiceAppStatus status = service.GetM365BackupServiceAppStatus(settings);
				// A read-only tenant is treated like an unavailable one, so only the recorded
				// state is shown.
				if (status == null || status.Status == M365BackupServiceAppStatusType.TenantIsReadOnly)
				{
					return null;
				}

				// Counts as active only when the app list exists, contains an entry with IsOurApp
				// set, and the status is exactly IsOurAppWithoutPermission. A null ServiceApps
				// list yields false through the null-conditional operator.
				bool isOurControllerActive = status.ServiceApps?.Find(app => app.IsOurApp) != null
					&& status.Status == M365BackupServiceAppStatusType.IsOurAppWithoutPermission;
				bool activationPending = status.Status == M365BackupServiceAppStatusType.ControllerRegisteredPendingActive;
				// With neither flag set, the stored record (possibly null) is returned untouched
				// and nothing is saved.
				if (!isOurControllerActive && !activationPending)
				{
					// Not yet registered: nothing tenant-derivable beyond what is recorded.
					return stored;
				}

				// The stored record is updated in place when present, so its recorded fields such
				// as RunCount and targeting carry over into the result.
				var progress = stored ?? new M365BackupTakeoverProgress();
				var completed = new global::System.Collections.Generic.List<string> { "Preflight" };
				var stage = M365BackupTakeoverStage.Preflight;
				if (isOurControllerActive)
				{
					stage = M365BackupTakeoverStage.ControllerActivated;
					completed.Add("ControllerActivated");
				}
				progress.ActivationPending = activationPending;
				// A null EffectiveDateTime leaves the activation time null. Otherwise it is
				// converted to UTC.
				progress.ActivationEffectiveDateTimeUtc = status.EffectiveDateTime?.ToUniversalTime();

				// The later steps are only read from Graph once our controller is active.
				var protection = isOurControllerActive ? service.GetM365BackupProtectionOverview(settings) : null;
				// When activation is only pending, protection is null and the stage stays
				// Preflight. For example, an enabled service with three policies, none inactive
				// and none protecting yet, ends at PoliciesActivated with steps Preflight,
				// ControllerActivated, BillingPolicy, ServiceEnabled and PoliciesActivated.
				if (protection != null && protection.Succeeded && protection.IsServiceEnabled)
				{
					stage = M365BackupTakeoverStage.ServiceEnabled;
					completed.Add("BillingPolicy");
					completed.Add("ServiceEnabled");
					// With zero policies, or any inactive policy while the service is enabled, the
					// stage stops at ServiceEnabled.
					if (protection.Policies.Count > 0 && !protection.HasInactivePolicyWhileEnabled)
					{
						stage = M365BackupTakeoverStage.PoliciesActivated;
						completed.Add("PoliciesActivated");
						if (protection.IsProtecting) // the pipeline ran: vault, policies and a first backup
						{
							stage = M365BackupTakeoverStage.Verified;
							completed.Add("Verified");
						}
					}
				}
				progress.Stage = stage;
				progress.CompletedSteps = completed;
				// Marked as derived only when the record has no recorded runs (RunCount 0).
				progress.DerivedFromTenant = progress.RunCount == 0;

				if (stage == M365BackupTakeoverStage.Verified)
				{
					// The state is final. Remembered so later checks return without the
					// Graph call. Best-effort - a failed save just re-derives on the next load.
					progress.LastOutcome = "Verified";
					progress.LastError = null;
					// The default DateTime means no run time was ever set. An existing run time is
					// kept.
					if (progress.LastRunDateTimeUtc == default(DateTime))
					{
						progress.LastRunDateTimeUtc = DateTime.UtcNow;
					}
					SaveDerivedTakeoverProgress(itemId, progress);
				}
				return progress;
			}
			catch
			{
				return null; // the UI must not fail over this - the stored record still shows
			}
		}

		private void SaveDerivedTakeoverProgress(int itemId, M365BackupTakeoverProgress progress)
		{
			try
			{
				// Written as a serialized object under the key that ReadStoredTakeoverProgress
				// reads back.
				_dataProvider.UpdateOrganizationSettings(itemId, "M365BackupTakeoverProgress",
					TalleRex.EnterpriseServer.Code.Common.ObjectUtils.Serialize(progress));
			}
			catch
			{
				// best-effort: the derived state is simply re-derived on the next load
			}
		}

		/// <summary>
		/// Pass-through read with no task, logging or catch.
		/// </summary>
		public M365BackupBillingPolicyResult GetM365BackupBillingPolicies(int itemId)
		{
			OrganizationO365Settings settings;
			var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
			return service.GetM365BackupBillingPolicies(settings);
		}

		/// <summary>
		/// Pass-through read with no task, logging or catch.
		/// </summary>
		public M365BackupSiteListResult GetM365BackupSites(int itemId)
		{
			OrganizationO365Settings settings;
			var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
			return service.GetM365BackupSites(settings);
		}

		public TalleRex.Providers.Base.HostedSolution.OrganizationSecurityGroup[] GetM365BackupDirectoryGroups(int itemId)
		{
			OrganizationO365Settings settings;
			var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
			// A tenant with no groups (or a listing that could not be read) is simply nothing
			// to offer.
			return service.GetAllO365Groups(settings)?.ToArray() ?? Array.Empty<TalleRex.Providers.Base.HostedSolution.OrganizationSecurityGroup>();
		}

		/// <summary>
		/// Reads previous progress before the task starts; that read may itself derive and save a
		/// Verified state. The remembered subscription, resource group and region become the
		/// targeting for the onboarding steps and for the saved progress.
		/// </summary>
		public M365BackupTakeoverResult ResumeM365BackupTakeover(int itemId)
		{
			M365BackupTakeoverResult result = new M365BackupTakeoverResult();

			// Remembered targeting is the default for later runs.
			var previousProgress = GetM365BackupTakeoverProgress(itemId);
			string subscriptionId = previousProgress?.SubscriptionId;
			string resourceGroup = previousProgress?.ResourceGroup;
			string region = previousProgress?.Region;

			using (RunningBackgroundTask task = StartM365BackupTask("M365_BACKUP_TAKEOVER_RESUME", itemId))
			{
				_taskManager.Write($"ResumeM365BackupTakeover started. OrgItemId={itemId}, previous={previousProgress?.ToString() ?? "<none>"}");
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					// A null settings object does not count as read-only here, because the
					// comparison with true fails on null.
					if (settings?.AppPermissionsReadOnly == true)
					{
						result.TenantIsReadOnly = true;
						result.RefusalReason = "This organization's Microsoft 365 integration is read-only; nothing can be resumed.";
						result.Log.Error(result.RefusalReason);
						return result;
					}

					M365BackupServiceAppStatus status = service.GetM365BackupServiceAppStatus(settings);
					AppendLog(result, status?.Log);
					result.ServiceStatus = status?.BackupServiceStatus;
					result.ExistingControllerAppId = status?.ExistingControllerAppId;
					result.ExistingControllerStatus = status?.ExistingControllerStatus;
					// Preflight is recorded before any refusal check, so even a refused resume
					// reports Preflight as completed.
					result.Stage = M365BackupTakeoverStage.Preflight;
					result.CompletedSteps.Add("Preflight");

					// Registering the controller needs a tenant administrator's consent, so the
					// resume never performs that step - the guided takeover does.
					if (status?.ServiceApps?.Find(app => app.IsOurApp) == null
						|| status.Status == M365BackupServiceAppStatusType.Unknown
						|| status.Status == M365BackupServiceAppStatusType.NotConsented
						|| status.Status == M365BackupServiceAppStatusType.TenantIsReadOnly)
					{
						result.RefusalReason = "TalleRex is not the active Backup Storage Controller in this tenant, so there is nothing to "
							+ $"resume. Registering the controller needs a tenant administrator's consent - run the guided takeover from Settings. (Current state: {status?.Status}.)";
						result.Log.Warning(result.RefusalReason);
						return result;
					}

					// A pending activation returns with ActivationPending set and the stage left
					// at Preflight, and the steps beyond it are not attempted.
					if (status.Status == M365BackupServiceAppStatusType.ControllerRegisteredPendingActive)
					{
						result.ActivationPending = true;
						result.ActivationEffectiveDateTime = status.EffectiveDateTime;
						result.CompletedSteps.Add("ControllerRegisteredPendingActive");
						result.Log.Warning($"Still pending activation until {status.EffectiveDateTime:u}; the displaced controller's grace "
							+ "period has not ended. Nothing else can be done yet.");
						return result;
					}

					// Only reached when our app is listed and the status is none of Unknown,
					// NotConsented, TenantIsReadOnly or ControllerRegisteredPendingActive.
					result.Stage = M365BackupTakeoverStage.ControllerActivated;
					result.CompletedSteps.Add("ControllerActivated");
					CompleteOnboardingSteps(itemId, service, settings, result, subscriptionId, resourceGroup, region);
				}
				catch (Exception ex)
				{
					result.ErrorMessage = GetShortErrorReason(ex);
					_taskManager.WriteError(ex, $"ResumeM365BackupTakeover failed. OrgItemId={itemId}");
				}
				finally
				{
					// The result log is copied to the task log only when it holds at least one
					// record.
					if (result.Log?.Records != null && result.Log.Records.Count > 0)
					{
						_taskManager.Write(result.Log, null, true, "M365BackupResume:");
					}
					// Runs on every exit from the try, including the early refusal returns and
					// caught exceptions, so each resume attempt updates the recorded progress.
					SaveTakeoverProgress(itemId, result, subscriptionId, resourceGroup, region, true);
				}

				return result;
			}
		}

		public M365BackupBillingPolicyResult ProvisionM365BackupBillingPolicy(int itemId, string subscriptionId, string resourceGroup, string region)
		{
			using (RunningBackgroundTask task = StartM365BackupTask("M365_BACKUP_PROVISION_BILLING_POLICY", itemId))
			{
				// Null targeting arguments are logged as "<auto>"; they are passed on to the
				// provider as null.
				_taskManager.Write($"ProvisionM365BackupBillingPolicy started. OrgItemId={itemId}, subscription={subscriptionId ?? "<auto>"}, " +
					$"resourceGroup={resourceGroup ?? "<auto>"}, region={region ?? "<auto>"}");
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					if (settings?.AppPermissionsReadOnly == true)
					{
						// Refused before any provider call, so nothing is written to the tenant.
						return new M365BackupBillingPolicyResult { ErrorMessage = "The Microsoft 365 integration is read-only." };
					}

					M365BackupBillingPolicyResult result = service.EnsureM365BackupBillingPolicy(settings, subscriptionId, resourceGroup, region);
					_taskManager.Write(result.Log, null, true, "M365BackupBilling:");
					_taskManager.Write($"ProvisionM365BackupBillingPolicy completed. succeeded={result.Succeeded}, created={result.Created}, " +
						$"usable={result.OurPolicy?.IsUsableForBackup ?? false}, policy={result.OurPolicy}");
					// The billing target is remembered only when the call succeeded and a policy
					// came back, using the policy's own subscription, resource group and region
					// rather than the arguments passed in.
					if (result.Succeeded && result.OurPolicy != null)
					{
						RememberBillingTarget(itemId, result.OurPolicy.AzureSubscriptionId, result.OurPolicy.ResourceGroup, result.OurPolicy.AzureRegion);
					}
					return result;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, $"ProvisionM365BackupBillingPolicy failed. OrgItemId={itemId}");
					// The exception is logged in full, and the caller gets a fresh result holding
					// only the short reason.
					return new M365BackupBillingPolicyResult { ErrorMessage = GetShortErrorReason(ex) };
				}
			}
		}

		/// <summary>
		/// Enables Microsoft 365 Backup billing for the tenant. Refused while the integration
		/// is read-only.
		/// </summary>
		public M365BackupOnboardingResult EnableM365BackupBillingService(int itemId)
		{
			using (RunningBackgroundTask task = StartM365BackupTask("M365_BACKUP_ENABLE_SERVICE", itemId))
			{
				_taskManager.Write($"EnableM365BackupBillingService started. OrgItemId={itemId}");
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					// Read-only integrations are refused before billing is enabled; the refusal is
					// returned, not thrown.
					if (settings?.AppPermissionsReadOnly == true)
					{
						return new M365BackupOnboardingResult { ErrorMessage = "The Microsoft 365 integration is read-only." };
					}

					M365BackupOnboardingResult result = service.EnableM365BackupBilling(settings);
					_taskManager.Write(result.Log, null, true, "M365BackupEnable:");
					// Logs the service status, disable reason and consumer as they stand after the
					// provider call.
					_taskManager.Write($"EnableM365BackupBillingService completed. succeeded={result.Succeeded}, " +
						$"status={result.ServiceStatusAfter}/{result.DisableReasonAfter}, consumer={result.BackupServiceConsumerAfter}");
					return result;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, $"EnableM365BackupBillingService failed. OrgItemId={itemId}");
					return new M365BackupOnboardingResult { ErrorMessage = GetShortErrorReason(ex) };
				}
			}
		}

		/// <summary>
		/// Reactivates the tenant's inactive Microsoft 365 Backup protection policies.
		/// </summary>
		public M365BackupOnboardingResult ReactivateM365BackupPolicies(int itemId)
		{
			using (RunningBackgroundTask task = StartM365BackupTask("M365_BACKUP_REACTIVATE_POLICIES", itemId))
			{
				_taskManager.Write($"ReactivateM365BackupPolicies started. OrgItemId={itemId}");
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					if (settings?.AppPermissionsReadOnly == true)
					{
						// Read-only integrations are refused before any policy is touched.
						return new M365BackupOnboardingResult { ErrorMessage = "The Microsoft 365 integration is read-only." };
					}

					M365BackupOnboardingResult result = service.ReactivateM365BackupPolicies(settings);
					_taskManager.Write(result.Log, null, true, "M365BackupReactivate:");
					// Logs the activated, in-flight and failed policy counts the provider
					// reported.
					_taskManager.Write($"ReactivateM365BackupPolicies completed. succeeded={result.Succeeded}, activated={result.ActivatedCount}, " +
						$"inFlight={result.InFlightCount}, failed={result.FailedCount}");
					return result;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, $"ReactivateM365BackupPolicies failed. OrgItemId={itemId}");
					return new M365BackupOnboardingResult { ErrorMessage = GetShortErrorReason(ex) };
				}
			}
		}

		/// <summary>
		/// Enrols an email address as a Backup Health notification recipient, using the
		/// administrator's interactive OAuth code. The code is handed to the provider and
		/// never logged here.
		/// </summary>
		public M365BackupNotificationEnrolmentResult EnrolM365BackupNotificationRecipient(int itemId, string authCode, string redirectUri, string email)
		{
			using (RunningBackgroundTask task = StartM365BackupTask("M365_BACKUP_ENROL_NOTIFICATIONS", itemId))
			{
				// The email is logged but the authorization code and redirect URI are not.
				_taskManager.Write($"EnrolM365BackupNotificationRecipient started. OrgItemId={itemId}, email={email}");
				try
				{
					OrganizationO365Settings settings;
					var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out settings, itemId);
					if (settings?.AppPermissionsReadOnly == true)
					{
						// The email is echoed back in every result, including refusals and
						// failures, so the caller can tell which address the outcome belongs to.
						return new M365BackupNotificationEnrolmentResult { Email = email, ErrorMessage = "The Microsoft 365 integration is read-only." };
					}

					M365BackupNotificationEnrolmentResult result = service.EnrolM365BackupNotificationRecipient(settings, authCode, redirectUri, email);
					_taskManager.Write(result.Log, null, true, "M365BackupNotify:");
					// Success lists whether the address was already enrolled and the full
					// recipient list. A failure is logged as an error with the provider's message.
					if (result.Succeeded)
					{
						_taskManager.Write($"EnrolM365BackupNotificationRecipient completed. alreadyEnrolled={result.AlreadyEnrolled}, " +
							$"recipients=[{string.Join(", ", result.Recipients)}]");
					}
					else
					{
						_taskManager.WriteError("EnrolM365BackupNotificationRecipient failed: " + result.ErrorMessage);
					}
					return result;
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex, $"EnrolM365BackupNotificationRecipient failed. OrgItemId={itemId}");
					return new M365BackupNotificationEnrolmentResult { Email = email, ErrorMessage = GetShortErrorReason(ex) };
				}
			}
		}
	}
}
