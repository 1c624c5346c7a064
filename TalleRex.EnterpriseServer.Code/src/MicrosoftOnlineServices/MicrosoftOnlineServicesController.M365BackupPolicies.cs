/*
 * Exposes Microsoft 365 backup and license operations for one organization item and forwards most
 * of them to the provider service. That service is resolved through _microsoftOnlineServiceUtils,
 * which also returns the organization through an out parameter. Policy and rule changes open a
 * task, log their inputs, call the provider, and log the result through RecordPolicyChange or
 * WriteBackupLog. Any exception is turned into a result whose ErrorMessage comes from
 * GetShortErrorReason. CheckM365BackupProtection reads the snapshot stored under the organization
 * setting "M365BackupProtectionSnapshot", compares it with the live state, and writes the new
 * snapshot back. FillLicensesWithExtraData fills in a license's service plans, names them from the
 * database and removes duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Licenses

        /// <summary>
        /// Changes the license in place and returns nothing. The organization is looked up by
        /// license.ItemId, while the service and the O365 settings use the itemId argument. If no
        /// organization is found, the license is left untouched.
        /// </summary>
        public void FillLicensesWithExtraData(int itemId, string upn, string objectId, O365UserLicense license)
        {
            var organization = _organizationController.Value.GetOrganization(license.ItemId);

            if (organization == null)
            {
                return;
            }

            // The provider service is picked from the organization's package, through
            // GetMosServiceId, together with itemId.
            var service = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId), itemId);
            var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            // Replaces any plans already on the license with the provider's list. ToList
            // materializes the list so the loop below can change its items and the grouping can
            // read them again.
            license.ServicePlans = service.GetUserO365ServicePlans(upn, objectId, settings, license.SkuId).ToList();

            // A single context serves the whole loop and is disposed before the grouping runs.
            // Each plan costs one Find lookup.
            using (var context = _dbContextFactory.Create())
            {
                foreach (var servicePlan in license.ServicePlans)
                {
                    // The key is the plan's Guid in "D" format, which is 32 hex digits separated
                    // by hyphens. When the mapped plan is null, the provider's display name stays
                    // on the plan.
                    var knownPlan = EsMapper.ToMicrosoftServicePlan(
                        context.MicrosoftServicePlan.Find(servicePlan.ServicePlanId.ToString("D")));

                    if (knownPlan != null)
                    {
                        // Renaming can give two plans the same display name, and the grouping
                        // below keeps one of them. For example, two plans named "Exchange" with
                        // IsInUse true and false keep the true one. When IsInUse is equal, the
                        // lowest ServicePlanId wins. Names are compared without regard to case.
                        servicePlan.DisplayName = knownPlan.NameCapitalized;
                    }
                }
            }

            // One plan per display name, preferring the one in use.
            license.ServicePlans = license.ServicePlans
                .GroupBy(sp => sp.DisplayName, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.OrderByDescending(sp => sp.IsInUse).ThenBy(sp => sp.ServicePlanId).First())
                .ToList();
        }

        #endregion

        #region M365 Backup protection status

        /// <summary>
        /// A plain pass-through: no task, no logging, and no catch, so any exception reaches the
        /// caller.
        /// </summary>
        public M365BackupProtectionOverview GetM365BackupProtectionOverview(int itemId)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.GetM365BackupProtectionOverview(organization);
        }

        /// <summary>
        /// The protection overview together with the protection units of each policy.
        /// </summary>
        public M365BackupProtectionOverview GetM365BackupProtectionOverviewWithUnits(int itemId)
        {
            // Resolves the service the same way as the method above and differs only in the
            // provider call it makes.
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.GetM365BackupProtectionOverviewWithUnits(organization);
        }

        /// <summary>
        /// Uses 0.1 as the collapse fraction, the same value the overload falls back to for input
        /// outside its range.
        /// </summary>
        public M365BackupRegressionReport CheckM365BackupProtection(int itemId)
        {
            return CheckM365BackupProtection(itemId, 0.1);
        }

        /// <summary>
        /// Runs a protection check: reads the live state, compares it to the snapshot from the
        /// previous run, flags any regression, and stores the fresh snapshot (title:
        /// M365BackupProtectionSnapshot).
        /// A run that errors out stores nothing, so a transient failure never becomes a baseline.
        /// </summary>
        public M365BackupRegressionReport CheckM365BackupProtection(int itemId,
            double collapseFraction)
        {
            // The accepted range is (0, 1]. For example, 0 or 1.5 become 0.1, while 1 is kept as
            // given.
            if (collapseFraction <= 0 || collapseFraction > 1)
            {
                collapseFraction = 0.1;
            }

            // The report is created before the try block so that the catch can still return it
            // with the item id and the check time filled in.
            var report = new M365BackupRegressionReport
            {
                OrgItemId = itemId,
                CheckedDateTimeUtc = DateTime.UtcNow,
            };

            try
            {
                // Used only for the report's display name. The null-conditional leaves OrgName
                // null when no organization exists.
                var org = _organizationController.Value.GetOrganization(itemId);
                report.OrgName = org?.Name;

                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

                // The previous snapshot is read before the live overview so that every return path
                // below can refer to it.
                report.Previous = _organizationController.Value.GetOrganizationSettings<M365BackupProtectionSnapshot>(itemId,
                    "M365BackupProtectionSnapshot");

                var overview = service.GetM365BackupProtectionOverview(organization);

                // A failed or missing overview ends the run early without writing anything. The
                // stored snapshot therefore stays the baseline for the next check.
                if (overview == null || !overview.Succeeded)
                {
                    report.ErrorMessage = overview?.ErrorMessage ?? "The protection overview returned nothing.";

                    // Consent gone since an onboarding that worked: that is the regression.
                    if (M365BackupRegressionAnalyzer.LooksLikeMissingConsent(report.ErrorMessage))
                    {
                        // Missing consent counts as a regression only for a tenant the report
                        // marks as previously onboarded. Otherwise the tenant is reported as not
                        // onboarded.
                        if (report.WasPreviouslyOnboarded)
                        {
                            // The error is cleared and replaced by one Critical finding. Current
                            // is set to Previous because no new state could be read.
                            report.ErrorMessage = null;
                            report.Current = report.Previous; // nothing observable changed in the snapshot
                            report.Findings.Add(new M365BackupRegressionFinding
                            {
                                Kind = M365BackupRegressionKind.MissingConsent,
                                Severity = M365BackupRegressionSeverity.Critical,
                                Message = "Graph now refuses the application's BackupRestore requests for this " +
                                    "tenant, which was protected at the last check. The customer has revoked " +
                                    "consent; backups can no longer be seen or managed from TalleRex until " +
                                    "it is granted again.",
                                PreviousValue = $"{report.Previous.ProtectedUnits}/{report.Previous.TotalUnits} protected",
                                CurrentValue = "403 Forbidden",
                            });

                            // Returns before IsNew is set and before the snapshot is written, so
                            // the stored baseline is left as it was.
                            return report;
                        }

                        // Never onboarded: report the not-onboarded state.
                        report.IsNotOnboarded = true;
                    }

                    // For errors that do not look like missing consent, ErrorMessage is kept and
                    // IsNotOnboarded stays false.
                    return report;
                }

                // Not onboarded only when every condition holds: the report does not show earlier
                // onboarding, the service status is not enabled, there are no policies, and
                // DisableReason is neither of the two listed values (case ignored). A tenant
                // disabled with either of those reasons still goes through the judges below.
                report.IsNotOnboarded = !report.WasPreviouslyOnboarded
                    && !M365BackupRegressionAnalyzer.IsEnabled(overview.ServiceStatus)
                    && overview.Policies.Count == 0
                    && !string.Equals(overview.DisableReason, "invalidBillingProfile",
                        StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(overview.DisableReason, "controllerServiceAppDeleted",
                        StringComparison.OrdinalIgnoreCase);

                // The snapshot built from the overview is extended below with OurAppStatus and
                // FindingKeys before it is saved.
                report.Current = M365BackupRegressionAnalyzer.BuildSnapshot(overview);

                // Best-effort - a failure here must not lose the rest of the report.
                try
                {
                    // The status enum is stored as text. It stays null when the provider returns
                    // no application status.
                    var ourApp = service.GetM365BackupServiceAppStatus(organization);
                    report.Current.OurAppStatus = ourApp?.Status.ToString();
                }
                catch (Exception appEx)
                {
                    // The failure is logged as a warning and recorded as an Info finding of kind
                    // MissingConsent. It is added before the judges run, so a not-onboarded tenant
                    // can carry this finding too.
                    _taskManager.WriteWarning(appEx,
                        $"M365 Backup controller application status could not be read. OrgItemId={itemId}");

                    report.Current.OurAppStatus = null;
                    report.Findings.Add(new M365BackupRegressionFinding
                    {
                        Kind = M365BackupRegressionKind.MissingConsent,
                        Severity = M365BackupRegressionSeverity.Info,
                        Message = $"The controller application status could not be read: {GetShortErrorReason(appEx)}",
                        CurrentValue = "unreadable",
                    });
                }

                // Not-onboarded tenants skip both judges, so their findings hold at most the
                // application-status finding.
                if (!report.IsNotOnboarded)
                {
                    // Compares report.Previous with report.Current, using collapseFraction as its
                    // threshold.
                    M365BackupRegressionAnalyzer.Compare(report, collapseFraction);

                    // Absolute signals too: a condition that already holds is not a change, so it
                    // would be invisible to a purely differential judge.
                    M365BackupRegressionAnalyzer.JudgeCurrentState(report);
                }

                // Mark which findings are new since the previous snapshot, and record what went
                // back to healthy.
                var previousKeys = new HashSet<string>(
                    report.Previous?.FindingKeys ?? new List<string>(), StringComparer.OrdinalIgnoreCase);

                // Keys are matched without regard to case. For example, a stored key "A" makes a
                // finding with key "a" count as not new. With no previous snapshot, every finding
                // is new.
                foreach (var finding in report.Findings)
                {
                    finding.IsNew = !previousKeys.Contains(finding.Key);
                }

                // Duplicate keys collapse here, so each key is stored once in the snapshot that is
                // saved.
                report.Current.FindingKeys = report.Findings.Select(f => f.Key).Distinct().ToList();

                // A cleared key is a previous key that no current finding still has. For example,
                // previous {A, B} and current {B, C} give cleared {A}, while C was marked new
                // above.
                report.ClearedFindingKeys = previousKeys
                    .Where(k => !report.Current.FindingKeys.Contains(k, StringComparer.OrdinalIgnoreCase))
                    .ToList();

                // The last step of a successful run. An exception at any earlier point skips this
                // write, so the old snapshot remains.
                _dataProvider.UpdateOrganizationSettings(itemId, "M365BackupProtectionSnapshot",
                    ObjectUtils.Serialize(report.Current));
            }
            catch (Exception ex)
            {
                // The report returned keeps whatever was filled in before the failure, such as
                // Previous, Current or findings.
                _taskManager.WriteError(ex, $"CheckM365BackupProtection failed. OrgItemId={itemId}");
                report.ErrorMessage = GetShortErrorReason(ex);
            }

            return report;
        }

        #endregion

        #region M365 Backup policy changes

        /// <summary>
        /// The change methods that follow share one pattern: open a task, log the inputs (a null
        /// array is logged as 0 resources), call the provider, and record the result. Any exception
        /// is caught and returned as a result.
        /// </summary>
        public M365BackupPolicyChangeResult CreateM365BackupPolicy(int itemId, string workloadName,
            string displayName, string[] resourceIds)
        {
            // A using declaration, so the task is disposed when the method exits, including after
            // a return from the catch block.
            using var task = StartM365BackupTask("CREATE_M365_BACKUP_POLICY", itemId);

            _taskManager.Write($"CreateM365BackupPolicy started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"DisplayName={displayName}, Resources={resourceIds?.Length ?? 0}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.CreateM365BackupPolicy(organization, workloadName, displayName, resourceIds);

                // The method name is passed for logging, and whatever RecordPolicyChange returns
                // becomes this method's result.
                return RecordPolicyChange(nameof(CreateM365BackupPolicy), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"CreateM365BackupPolicy failed. OrgItemId={itemId}");

                // After an exception, a new result is returned that carries only the short error
                // reason.
                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// Adding resources and removing units happen in one provider call. Both counts are logged,
        /// with null arrays logged as 0.
        /// </summary>
        public M365BackupPolicyChangeResult UpdateM365BackupPolicyUnits(int itemId, string workloadName,
            string policyId, string[] addResourceIds, string[] removeUnitIds)
        {
            using var task = StartM365BackupTask("UPDATE_M365_BACKUP_POLICY_UNITS", itemId);

            _taskManager.Write($"UpdateM365BackupPolicyUnits started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, Add={addResourceIds?.Length ?? 0}, Remove={removeUnitIds?.Length ?? 0}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.UpdateM365BackupPolicyUnits(organization, workloadName, policyId,
                    addResourceIds, removeUnitIds);

                return RecordPolicyChange(nameof(UpdateM365BackupPolicyUnits), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"UpdateM365BackupPolicyUnits failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// Both policyId and displayName are passed to the provider along with the resources to
        /// protect.
        /// </summary>
        public M365BackupPolicyChangeResult BulkProtectM365BackupUnits(int itemId, string workloadName,
            string policyId, string displayName, string[] resourceIds)
        {
            using var task = StartM365BackupTask("BULK_PROTECT_M365_BACKUP_UNITS", itemId);

            _taskManager.Write($"BulkProtectM365BackupUnits started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, Resources={resourceIds?.Length ?? 0}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.BulkProtectM365BackupUnits(organization, workloadName, policyId,
                    displayName, resourceIds);

                return RecordPolicyChange(nameof(BulkProtectM365BackupUnits), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"BulkProtectM365BackupUnits failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// A read with no task, no logging and no catch, so exceptions reach the caller, unlike the
        /// change methods.
        /// </summary>
        public M365BackupPolicyChangeResult GetM365BackupBulkJobStatus(int itemId, string workloadName,
            string policyId, string jobId)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.GetM365BackupBulkJobStatus(organization, workloadName, policyId, jobId);
        }

        /// <summary>
        /// The result is prefilled with Workload and PolicyId so that an exception thrown before
        /// the provider returns still reports them. A successful call replaces it with the
        /// provider's result.
        /// </summary>
        public M365BackupRuleResult CreateM365BackupInclusionRule(int itemId, string workloadName,
            string policyId, string expression)
        {
            using var task = StartM365BackupTask("CREATE_M365_BACKUP_INCLUSION_RULE", itemId);

            _taskManager.Write($"CreateM365BackupInclusionRule started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, Expression={expression}");

            var result = new M365BackupRuleResult { Workload = workloadName, PolicyId = policyId };

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                result = service.CreateM365BackupInclusionRule(organization, workloadName, policyId, expression);

                // Rule results log through WriteBackupLog instead of RecordPolicyChange. A failed
                // result is logged as an error and still returned as is.
                WriteBackupLog(result.Log);
                _taskManager.Write($"CreateM365BackupInclusionRule completed. {result}");

                if (!result.Succeeded)
                {
                    _taskManager.WriteError($"CreateM365BackupInclusionRule error: {result.ErrorMessage}");
                }
            }
            catch (Exception ex)
            {
                // Sets the error on whichever result is current: the prefilled one, or the
                // provider's if the exception came from the logging after it.
                result.ErrorMessage = GetShortErrorReason(ex);
                _taskManager.WriteError(ex, $"CreateM365BackupInclusionRule failed. OrgItemId={itemId}");
            }

            return result;
        }

        public M365BackupPolicyChangeResult DeactivateM365BackupPolicy(int itemId, string workloadName,
            string policyId)
        {
            using var task = StartM365BackupTask("DEACTIVATE_M365_BACKUP_POLICY", itemId);

            // The role check runs inside the task but before the try block, so anything it throws
            // is not turned into a result by this method.
            DemandBackupOffboardingRole(nameof(DeactivateM365BackupPolicy), itemId);

            _taskManager.WriteWarning($"DeactivateM365BackupPolicy started - this stops backups. OrgItemId={itemId}, " +
                $"Workload={workloadName}, PolicyId={policyId}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.DeactivateM365BackupPolicy(organization, workloadName, policyId);

                return RecordPolicyChange(nameof(DeactivateM365BackupPolicy), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"DeactivateM365BackupPolicy failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// Unlike the create method, the result built in the catch block here has no Workload or
        /// PolicyId.
        /// </summary>
        public M365BackupRuleResult UpdateM365BackupInclusionRule(int itemId, string workloadName,
            string policyId, string ruleId, string expression)
        {
            using var task = StartM365BackupTask("UPDATE_M365_BACKUP_INCLUSION_RULE", itemId);

            _taskManager.Write($"UpdateM365BackupInclusionRule started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, RuleId={ruleId}, Expression={expression}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.UpdateM365BackupInclusionRule(organization, workloadName,
                    policyId, ruleId, expression);

                WriteBackupLog(result.Log);
                _taskManager.Write($"UpdateM365BackupInclusionRule completed. {result}");

                if (!result.Succeeded)
                {
                    _taskManager.WriteError($"UpdateM365BackupInclusionRule error: {result.ErrorMessage}");
                }

                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"UpdateM365BackupInclusionRule failed. OrgItemId={itemId}");

                return new M365BackupRuleResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        public M365BackupRuleResult DeleteM365BackupInclusionRule(int itemId, string workloadName,
            string policyId, string ruleId, bool unprotectEnrolledItems, bool confirmDeletion)
        {
            using var task = StartM365BackupTask("DELETE_M365_BACKUP_INCLUSION_RULE", itemId);

            // The role is demanded only when enrolled items are to be unprotected. confirmDeletion
            // is only logged and passed on here.
            if (unprotectEnrolledItems)
            {
                DemandBackupOffboardingRole($"{nameof(DeleteM365BackupInclusionRule)} (unprotecting enrolled items)", itemId);
            }

            _taskManager.WriteWarning($"DeleteM365BackupInclusionRule started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, RuleId={ruleId}, UnprotectEnrolledItems={unprotectEnrolledItems}, " +
                $"Confirmed={confirmDeletion}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.DeleteM365BackupInclusionRule(organization, workloadName,
                    policyId, ruleId, unprotectEnrolledItems, confirmDeletion);

                WriteBackupLog(result.Log);
                _taskManager.Write($"DeleteM365BackupInclusionRule completed. {result}");

                if (!result.Succeeded)
                {
                    _taskManager.WriteError($"DeleteM365BackupInclusionRule error: {result.ErrorMessage}");
                }

                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"DeleteM365BackupInclusionRule failed. OrgItemId={itemId}");

                return new M365BackupRuleResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        public M365BackupPolicyChangeResult RenameM365BackupPolicy(int itemId, string workloadName,
            string policyId, string displayName)
        {
            // Opens its task, logs the new display name, and records the provider's result the
            // same way as the other policy changes.
            using var task = StartM365BackupTask("RENAME_M365_BACKUP_POLICY", itemId);

            _taskManager.Write($"RenameM365BackupPolicy started. OrgItemId={itemId}, Workload={workloadName}, " +
                $"PolicyId={policyId}, DisplayName={displayName}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.RenameM365BackupPolicy(organization, workloadName, policyId, displayName);

                return RecordPolicyChange(nameof(RenameM365BackupPolicy), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"RenameM365BackupPolicy failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        public M365BackupPolicyChangeResult DeleteM365BackupPolicy(int itemId, string workloadName,
            string policyId, bool confirmDeletion)
        {
            using var task = StartM365BackupTask("DELETE_M365_BACKUP_POLICY", itemId);

            // Deleting a policy always demands the role, before the try block, so a failed demand
            // is not caught here.
            DemandBackupOffboardingRole(nameof(DeleteM365BackupPolicy), itemId);

            _taskManager.WriteWarning($"DeleteM365BackupPolicy started - this removes the policy permanently. OrgItemId={itemId}, " +
                $"Workload={workloadName}, PolicyId={policyId}, Confirmed={confirmDeletion}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.DeleteM365BackupPolicy(organization, workloadName, policyId, confirmDeletion);

                return RecordPolicyChange(nameof(DeleteM365BackupPolicy), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"DeleteM365BackupPolicy failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// Unlike deactivation, activation demands no role and logs at normal level instead of as a
        /// warning.
        /// </summary>
        public M365BackupPolicyChangeResult ActivateM365BackupPolicy(int itemId, string workloadName,
            string policyId)
        {
            using var task = StartM365BackupTask("ACTIVATE_M365_BACKUP_POLICY", itemId);

            _taskManager.Write($"ActivateM365BackupPolicy started. OrgItemId={itemId}, Workload={workloadName}, PolicyId={policyId}");

            try
            {
                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                var result = service.ActivateM365BackupPolicy(organization, workloadName, policyId);

                return RecordPolicyChange(nameof(ActivateM365BackupPolicy), result);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"ActivateM365BackupPolicy failed. OrgItemId={itemId}");

                return new M365BackupPolicyChangeResult { ErrorMessage = GetShortErrorReason(ex) };
            }
        }

        /// <summary>
        /// Pass-through read of one policy's protection units, with no catch, so exceptions reach
        /// the caller.
        /// </summary>
        public M365BackupProtectionUnitList GetM365BackupProtectionUnits(int itemId, string workloadName,
            string policyId)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.GetM365BackupProtectionUnits(organization, workloadName, policyId);
        }

        /// <summary>
        /// Searches restore points across several protection units. The dates and preference are
        /// passed to the provider unchanged.
        /// </summary>
        public M365BackupRestorePointSearch SearchM365BackupRestorePoints(int itemId, string[] protectionUnitIds,
            DateTime startDateTime, DateTime endDateTime, string preference)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.SearchM365BackupRestorePoints(organization, protectionUnitIds, startDateTime, endDateTime, preference);
        }

        /// <summary>
        /// Browses a single protection unit within the date range, filtered by queryExpression,
        /// with no task or catch.
        /// </summary>
        public M365BackupRestorePointSearch BrowseM365BackupRestorePoints(int itemId, string protectionUnitId,
            DateTime startDateTime, DateTime endDateTime, string queryExpression)
        {
            var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);

            return service.BrowseM365BackupRestorePoints(organization, protectionUnitId, startDateTime, endDateTime, queryExpression);
        }

        #endregion
    }
}
