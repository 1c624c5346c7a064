/*
 * Pushes a master alert template's edited settings onto same-named customer copies, and pulls one
 * organization's Azure alert rules into its owner's templates. SyncAlertRulesFromAzure runs inside
 * a task scope: it resolves the organization and its online-services proxy, reads the rules, then
 * hands them to ImportAzureAlertRules. That method loads the owner's templates once and passes the
 * same list to every ImportAzureAlertRule call, which updates, skips or inserts a template and
 * appends inserts to that list. Finally ReportRulesGoneFromAzure compares the list against the
 * fetched rules. Failures are written to the task log and recorded in the result object rather
 * than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class AzureAlertsController : IAzureAlertsController
	{
		/// <summary>
		/// Returns at once when the master itself carries an Azure rule id. Otherwise it copies the
		/// master's metric settings onto other templates with the same name and no Azure rule id.
		/// Each matched copy needs at least one criterion and the master at least one entry in
		/// Criterias, because First() and [0] are used; only the first criterion of each is
		/// synchronized.
		/// </summary>
		private void UpdateCustomersMetricTemplates(Data.Entity.EnterpriseServerContext db, MetricAlertTemplate metricAlertTemplate)
		{
			if (!String.IsNullOrEmpty(metricAlertTemplate.AlertTemplate.AzureRuleId))
			{
				return;
			}

			// Null and "" both count as "no Azure rule id". Excluding the master's own Id keeps it
			// out of the loop, and the Includes load the related rows the loop touches.
			var alertsTemplates = db.AlertsMetricAlertTemplates.Where(t => t.AlertTemplate.Name == metricAlertTemplate.AlertTemplate.Name
				&& t.AlertTemplate.Id != metricAlertTemplate.AlertTemplate.Id
				&& (t.AlertTemplate.AzureRuleId == null || t.AlertTemplate.AzureRuleId == ""))
				.Include(t => t.AlertTemplate.ActionGroupEntity).Include(t => t.AlertsMetricCriterias).Include(t => t.SavedSearchEntity);
			var isUpdate = false;
			// The query runs when it is enumerated, and every assignment below is tracked by db
			// until SaveChanges.
			foreach (var customerAlertTemplage in alertsTemplates)
			{
				customerAlertTemplage.Severity = metricAlertTemplate.Severity;
				customerAlertTemplage.EvaluationFrequency = metricAlertTemplate.EvaluationFrequency;
				customerAlertTemplage.WindowSize = metricAlertTemplate.WindowSize;
				var customerCriteria = customerAlertTemplage.AlertsMetricCriterias.First();
				customerCriteria.MetricName = metricAlertTemplate.Criterias[0].MetricName;
				customerCriteria.MetricNameSpace = metricAlertTemplate.Criterias[0].MetricNameSpace;
				customerCriteria.Operator = metricAlertTemplate.Criterias[0].Operator;
				customerCriteria.Aggregation = metricAlertTemplate.Criterias[0].Aggregation;
				customerCriteria.Threshold = metricAlertTemplate.Criterias[0].Threshold;

				customerAlertTemplage.AlertTemplate.Description = metricAlertTemplate.AlertTemplate.Description;
				customerAlertTemplage.AlertTemplate.DisablingOnCustomerLevel = metricAlertTemplate.AlertTemplate.DisablingOnCustomerLevel;
				// DisablingOnCustomerLevel was just overwritten from the master, so this test uses
				// the master's new value. When customers may disable the rule themselves, their
				// Enabled flag is left alone.
				if (!customerAlertTemplage.AlertTemplate.DisablingOnCustomerLevel)
				{
					customerAlertTemplage.AlertTemplate.Enabled = metricAlertTemplate.AlertTemplate.Enabled;
				}
				customerAlertTemplage.AlertTemplate.ResourceType = metricAlertTemplate.AlertTemplate.ResourceType;
				isUpdate = true;
			}

			// Saves only when at least one copy matched, so no database round trip happens when
			// nothing matched.
			if (isUpdate)
			{
				db.SaveChanges();
			}
		}

		/// <summary>
		/// Follows the same rules as UpdateCustomersMetricTemplates, but for log alert templates.
		/// There are no criteria here, so no row has to be non-empty.
		/// </summary>
		private void UpdateCustomersLogAlertActionTemplates(Data.Entity.EnterpriseServerContext db, LogAlertActionTemplate logAlertActionTemplate)
		{
			if (!String.IsNullOrEmpty(logAlertActionTemplate.AlertTemplate.AzureRuleId))
			{
				return;
			}

			var alertsTemplates = db.AlertsLogAlertActionTemplates.Where(t => t.AlertTemplate.Name == logAlertActionTemplate.AlertTemplate.Name
				&& t.AlertTemplate.Id != logAlertActionTemplate.AlertTemplate.Id
				&& (t.AlertTemplate.AzureRuleId == null || t.AlertTemplate.AzureRuleId == ""))
				.Include(t => t.AlertTemplate.ActionGroupEntity).Include(t => t.SavedSearchEntity);

			var isUpdate = false;
			foreach (var customerAlertTemplage in alertsTemplates)
			{
				customerAlertTemplage.Severity = logAlertActionTemplate.Severity;
				customerAlertTemplage.Interval = logAlertActionTemplate.Interval;
				customerAlertTemplage.QueryTimeSpan = logAlertActionTemplate.QueryTimeSpan;
				customerAlertTemplage.ThresholdOperator = logAlertActionTemplate.ThresholdOperator;
				customerAlertTemplage.ThresholdValue = logAlertActionTemplate.ThresholdValue;
				customerAlertTemplage.CustomEmailSubject = logAlertActionTemplate.CustomEmailSubject;
				customerAlertTemplage.AlertTemplate.Description = logAlertActionTemplate.AlertTemplate.Description;
				customerAlertTemplage.AlertTemplate.DisablingOnCustomerLevel = logAlertActionTemplate.AlertTemplate.DisablingOnCustomerLevel;
				customerAlertTemplage.TimeAggregation = logAlertActionTemplate.TimeAggregation;
				customerAlertTemplage.MetricMeasureColumn = logAlertActionTemplate.MetricMeasureColumn;
				customerAlertTemplage.NumberOfEvaluationPeriods = logAlertActionTemplate.NumberOfEvaluationPeriods;
				customerAlertTemplage.MinFailingPeriodsToAlert = logAlertActionTemplate.MinFailingPeriodsToAlert;
				// Same rule as the metric copy: Enabled follows the master only when
				// customer-level disabling is off.
				if (!customerAlertTemplage.AlertTemplate.DisablingOnCustomerLevel)
				{
					customerAlertTemplage.AlertTemplate.Enabled = logAlertActionTemplate.AlertTemplate.Enabled;
				}
				customerAlertTemplage.AlertTemplate.ResourceType = logAlertActionTemplate.AlertTemplate.ResourceType;
				isUpdate = true;
			}

			if (isUpdate)
			{
				db.SaveChanges();
			}
		}

		/// <summary>
		/// The result is always returned rather than thrown. A missing organization or Azure
		/// subscription is recorded as a skipped organization and ends the sync early.
		/// </summary>
		public AzureAlertRulesSyncResult SyncAlertRulesFromAzure(int itemId)
		{
			var result = new AzureAlertRulesSyncResult { IsSuccess = true };
			using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES",
				"SYNC_AZURE_AlertRulesFromAzure", itemId))
			{
				_taskManager.WriteParameter("itemId", itemId);

				// Placeholder label so that any message written before the organization loads
				// still names something. It is replaced by the real name once GetOrganization
				// succeeds.
				var org = $"Organization {itemId}";
				try
				{
					var organization = _organizationController.Value.GetOrganization(itemId);
					if (organization == null)
					{
						result.AddSkippedOrganization(AzureAlertRuleChange.ForSkippedOrganization(org, "organization not found"));
						return result;
					}
					org = organization.Name;

					//get MSOnlineService proxy
					OrganizationO365Settings org365Settings;
					var msOnlineSvcProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out org365Settings, itemId);
					// A proxy, a tenant id and an Azure plan id are all required. Lacking any one
					// counts as having no Azure subscription.
					if (msOnlineSvcProxy == null || org365Settings?.TenantId == null ||
						string.IsNullOrEmpty(org365Settings.OrganizationAzureSettings?.AzurePlanId))
					{
						result.AddSkippedOrganization(AzureAlertRuleChange.ForSkippedOrganization(org, "no Azure subscription"));
						return result;
					}

					AzureAlertRuleDetails[] azureRules;
					try
					{
						// A null answer becomes an empty array. With no rules,
						// ReportRulesGoneFromAzure then reports every template whose
						// ImportedFromItemId equals itemId.
						azureRules = msOnlineSvcProxy.GetAzureAlertRulesWithDetails(org365Settings)
							?? new AzureAlertRuleDetails[0];
					}
					catch (Exception ex)
					{
						// A read failure is logged, recorded as a skip and set as the error, and
						// then returns. Import and the removal report are not run, so no false
						// removals are reported.
						_taskManager.WriteError(ex, $"Reading the Azure alert rules of organization '{org}' failed");
						result.AddSkippedOrganization(AzureAlertRuleChange.ForSkippedOrganization(org, ex.Message));
						result.SetError($"Reading the Azure alert rules of organization '{org}' failed: {ex.Message}");
						return result;
					}

					ImportAzureAlertRules(GetOwnerIdForOrganization(itemId), itemId, org, azureRules, result);
				}
				catch (Exception ex)
				{
					// The outer catch covers the organization lookup, the proxy lookup and the
					// import, and records the failure both as an error and as a skipped
					// organization.
					result.SetError($"Syncing the Azure alert rules of organization '{org}' failed: {ex.Message}");
					result.AddSkippedOrganization(AzureAlertRuleChange.ForSkippedOrganization(org, ex.Message));
					_taskManager.WriteError(ex, $"Syncing the Azure alert rules of organization '{org}' failed");
				}
				return result;
			}
		}

		/// <summary>
		/// Example: an empty value with a fallback whose name is X returns "X"; a non-empty value
		/// is returned unchanged.
		/// </summary>
		private static string DefaultIfEmpty<TEnum>(string value, TEnum fallback) where TEnum : struct
		{
			return string.IsNullOrEmpty(value) ? fallback.ToString() : value;
		}

		private static bool SameLevelList(string stored, string incoming)
		{
			// Both sides take the same SplitValues and JoinLevels round trip before SameValue, so
			// they are compared in one shared form rather than as raw text.
			return SameValue(ActivityLogAlertTemplate.JoinLevels(ActivityLogAlertTemplate.SplitValues(stored)),
				ActivityLogAlertTemplate.JoinLevels(ActivityLogAlertTemplate.SplitValues(incoming)));
		}

		private static bool SameStatusList(string stored, string incoming)
		{
			// Same round trip as SameLevelList, using JoinStatuses.
			return SameValue(ActivityLogAlertTemplate.JoinStatuses(ActivityLogAlertTemplate.SplitValues(stored)),
				ActivityLogAlertTemplate.JoinStatuses(ActivityLogAlertTemplate.SplitValues(incoming)));
		}

		// Reconciles the subscription's Azure alert rules with the user's templates.
		// New Azure rules become new customer templates and changed rules
		// are mirrored onto the existing template.
		private void ImportAzureAlertRules(int userId, int itemId, string orgName,
			AzureAlertRuleDetails[] azureRules, AzureAlertRulesSyncResult result)
		{
			List<AlertsTemplatesEntity> templates;
			using (var db = _dbContextFactory.Create())
			{
				// The list is materialized and the context disposed here. Later steps work on this
				// in-memory list, which grows as rules are inserted.
				templates = db.AlertsTemplates.Where(t => t.UserId == userId).ToList();
			}

			foreach (var azureRule in azureRules)
			{
				var azureRuleId = azureRule.AzureRuleId;
				var name = azureRule.AlertTemplate?.Name;
				// Rules without an id or a name are skipped without being reported.
				if (string.IsNullOrEmpty(azureRuleId) || string.IsNullOrEmpty(name))
					continue;

				try
				{
					ImportAzureAlertRule(userId, itemId, orgName, azureRule, azureRuleId, name, templates, result);
				}
				catch (Exception ex)
				{
					// A single broken rule must not stop the rest.
					_taskManager.WriteError(ex, $"Could not import Azure alert rule '{name}' ({azureRuleId})");
					result.AddChange(AzureAlertRuleChange.ForSkippedRule(orgName, name, azureRule.AlertType, ex.Message));
				}
			}

			// Import only adds and updates; it never deletes. Report the templates
			// whose Azure rule disappeared.
			ReportRulesGoneFromAzure(itemId, orgName, templates, azureRules, result);
		}

		private void ImportAzureAlertRule(int userId, int itemId, string orgName,
			AzureAlertRuleDetails azureRule, string azureRuleId, string ruleName,
			List<AlertsTemplatesEntity> templates, AzureAlertRulesSyncResult result)
		{
			// Azure rule ids are matched case-insensitively, and the first match wins.
			var existingTemplate = templates.FirstOrDefault(t =>
				string.Equals(t.AzureRuleId, azureRuleId, StringComparison.OrdinalIgnoreCase));

			if (existingTemplate != null)
			{
				// The origin item is reassigned even when the content has not changed and nothing
				// is reported.
				if (existingTemplate.ImportedFromItemId != itemId)
				{
					SetImportedFromItemId(existingTemplate, itemId);
				}
				// Identical content means no database write and no change entry.
				if (!ImportedTemplateDiffersFromAzure(existingTemplate, azureRule))
				{
					return;
				}
				// An Updated change is recorded only when UpdateImportedTemplate reports success.
				if (UpdateImportedTemplate(userId, existingTemplate, azureRule))
				{
					result.AddChange(AzureAlertRuleChange.ForRule(orgName, existingTemplate.Name,
						azureRule.AlertType, AzureAlertRuleChangeType.Updated));
				}
				return;
			}

			// A rule fanned out per resource from a template that has no Azure rule
			// id yet belongs to that template and is not imported on its own.
			var targetResourceName = GetResourceNameNormalized(azureRule.AlertTemplate?.AzureTargetResourceId);
			// The fan-out test needs a non-empty target resource name and a template that has no
			// Azure rule id and the same alert type.
			if (!string.IsNullOrEmpty(targetResourceName) && templates.Any(t =>
				string.IsNullOrEmpty(t.AzureRuleId) &&
				t.AlertType == (int)azureRule.AlertType &&
				IsFanOutRule(ruleName, t.Name, targetResourceName)))
			{
				return;
			}

			var newTemplate = InsertImportedTemplate(userId, itemId, azureRule, ruleName, azureRuleId);
			// If the insert yields nothing, no change is recorded.
			if (newTemplate == null)
				return;

			// Appending lets a later rule with the same id in this run match the new template
			// instead of inserting it twice.
			templates.Add(newTemplate);
			result.AddChange(AzureAlertRuleChange.ForRule(orgName, newTemplate.Name,
				azureRule.AlertType, AzureAlertRuleChangeType.Added));
		}

		/// <summary>
		/// Only reports; templates are neither deleted nor modified.
		/// </summary>
		private static void ReportRulesGoneFromAzure(int itemId, string orgName,
			IEnumerable<AlertsTemplatesEntity> templates, AzureAlertRuleDetails[] azureRules,
			AzureAlertRulesSyncResult result)
		{
			// Ids are compared case-insensitively, in line with the match in ImportAzureAlertRule.
			var azureRuleIds = new HashSet<string>(
				azureRules.Select(r => r.AzureRuleId).Where(id => !string.IsNullOrEmpty(id)),
				StringComparer.OrdinalIgnoreCase);
			// Subscriptions seen among the fetched rules. When the array is empty this set is
			// empty, so templates without a recorded origin are never reported.
			var subscriptionIds = new HashSet<string>(
				azureRuleIds.Select(GetSubscriptionIdFromResourceId).Where(s => !string.IsNullOrEmpty(s)),
				StringComparer.OrdinalIgnoreCase);

			foreach (var template in templates)
			{
				// Templates never linked to Azure, or whose rule is still present, are not
				// removals.
				if (string.IsNullOrEmpty(template.AzureRuleId) || azureRuleIds.Contains(template.AzureRuleId))
					continue;

				if (template.ImportedFromItemId.HasValue)
				{
					// Imported templates track their origin: gone when the
					// imported organization no longer has the rule.
					if (template.ImportedFromItemId.Value != itemId)
						continue;
				}
				else
				{
					// The template does not know its origin: gone only when its
					// rule belongs to the synchronized subscription.
					var expectedSubscriptionId = GetSubscriptionIdFromResourceId(template.AzureRuleId);
					// An id with no readable subscription segment cannot be attributed to this
					// subscription and is skipped.
					if (string.IsNullOrEmpty(expectedSubscriptionId) ||
						!subscriptionIds.Contains(expectedSubscriptionId))
						continue;
				}

				// The template's stored type is not passed, so the change is reported without an
				// alert type.
				result.AddChange(AzureAlertRuleChange.ForRuleWithoutType(orgName, template.Name,
					AzureAlertRuleChangeType.RemovedInAzure));
			}
		}

		/// <summary>
		/// Returns the segment after "subscriptions", matched case-insensitively. Example:
		/// "/subscriptions/abc/resourceGroups/rg" splits into "", "subscriptions", "abc", …; the
		/// index is 1, so the result is "abc". The result is null when the segment is missing or is
		/// the last one.
		/// </summary>
		private static string GetSubscriptionIdFromResourceId(string resourceId)
		{
			if (string.IsNullOrEmpty(resourceId))
				return null;

			var parts = resourceId.Split('/');
			var index = Array.FindIndex(parts, s => s.Equals("subscriptions", StringComparison.OrdinalIgnoreCase));
			return index >= 0 && index + 1 < parts.Length ? parts[index + 1] : null;
		}
	}
}
