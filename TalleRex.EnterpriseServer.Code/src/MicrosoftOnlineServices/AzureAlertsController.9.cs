/*
 * Turns an Azure alert rule into a stored alert template. AddOrUpdateImportedTemplate reads the
 * description, email addresses, enabled flag and query shared by all rule kinds. It then
 * dispatches on the alert type to one of three add-or-update methods, passing values with missing
 * strings replaced by empty ones. Helpers reject over-long activity log conditions, copy a metric
 * alert's first criterion, derive a resource type when the rule has none, and find a template name
 * not yet used by the user. The two static fields at the end are shared by every instance of the
 * controller.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using TalleRex.Core.Server.Client;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class AzureAlertsController : IAzureAlertsController
	{
		/// <summary>
		/// Adds or updates an alert template mirroring an existing Azure alert rule. Rules of an
		/// unsupported type are not imported.
		/// </summary>
		private AlertTemplate AddOrUpdateImportedTemplate(int userId, int detailTemplateId, string name, AzureAlertRuleDetails azureRule, string keptQuery = null)
		{
			var template = azureRule.AlertTemplate;
			var description = template?.Description ?? string.Empty;
			var emailAddresses = template?.EmailAddresses ?? string.Empty;
			var enabled = template?.Enabled ?? false;
			// A kept query takes precedence over the rule's saved search query; with neither, the
			// template gets an empty query.
			var query = keptQuery ?? azureRule.SavedSearchEntity?.Query ?? string.Empty;

			switch (azureRule.AlertType)
			{
				case AlertType.ActivityLog:
				{
					var activityLog = azureRule.ActivityLogAlert;
					// A rule whose type-specific details are missing yields null, just like an
					// unsupported alert type.
					if (activityLog == null)
						return null;

					// Both checks run before anything is written, so an over-long level or status
					// throws ApplicationException and no template is added or updated.
					EnsureConditionFits(template?.Name, "level", activityLog.Level);
					EnsureConditionFits(template?.Name, "status", activityLog.Status);

					return AddOrUpdateAzureActivityLogAlertTemplate(userId, detailTemplateId, enabled, false,
						GetImportedResourceType(azureRule), name, description, emailAddresses, query, null,
						ActivityLogAlertTemplate.NormalizeCategory(activityLog.Category) ?? string.Empty,
						activityLog.OperationName,
						DefaultIfEmpty(activityLog.Level, AlertEventLevel.Informational),
						DefaultIfEmpty(activityLog.Status, AlertStatus.Succeeded),
						activityLog.Caller);
				}

				case AlertType.MetricAlert:
				{
					var metricAlert = azureRule.MetricAlert;
					if (metricAlert == null)
						return null;

					return AddOrUpdateAzureMetricAlertTemplate(userId, detailTemplateId, enabled, false,
						GetImportedResourceType(azureRule), name, description, emailAddresses, query, null,
						metricAlert.Severity,
						metricAlert.EvaluationFrequency ?? string.Empty,
						metricAlert.WindowSize ?? string.Empty,
						BuildImportedCriterias(metricAlert));
				}

				case AlertType.LogAlert:
				{
					var logAlert = azureRule.LogAlert;
					if (logAlert == null)
						return null;

					// Unlike the other two branches, log alerts pass no resource type argument
					// here.
					return AddOrUpdateAzureLogAlertActionTemplate(userId, detailTemplateId, enabled, false,
						name, description, emailAddresses, query, null,
						logAlert.ThresholdOperator ?? string.Empty,
						logAlert.ThresholdValue,
						logAlert.CustomEmailSubject ?? string.Empty,
						logAlert.Severity ?? string.Empty,
						logAlert.Interval, logAlert.QueryTimeSpan,
						logAlert.TimeAggregation,
						logAlert.MetricMeasureColumn,
						logAlert.NumberOfEvaluationPeriods,
						logAlert.MinFailingPeriodsToAlert);
				}

				default:
					return null;
			}
		}

		/// <summary>
		/// Rejects level/status conditions longer than the control panel can store.
		/// </summary>
		private static void EnsureConditionFits(string ruleName, string field, string joinedValues)
		{
			// A null value makes the lifted comparison false, so missing conditions always pass.
			if (joinedValues?.Length > MaxActivityLogConditionLength)
				throw new ApplicationException($"Azure alert rule '{ruleName}' has a {field} condition '{joinedValues}' longer than the {MaxActivityLogConditionLength} characters the control panel can store");
		}

		/// <summary>
		/// Copies the first criterion of a metric alert, with empty strings for missing values.
		/// </summary>
		private static MetricCriteriaObject[] BuildImportedCriterias(MetricAlertTemplate metricAlert)
		{
			// Only the first criterion is imported. A null or empty list falls back to a blank
			// criterion, whose null strings become empty below.
			var criteria = metricAlert.Criterias != null && metricAlert.Criterias.Count > 0
				? metricAlert.Criterias[0]
				: new MetricCriteriaObject();

			// The result always holds exactly one criterion, and Threshold is copied unchanged.
			return new[] {
				new MetricCriteriaObject
				{
					MetricName = criteria.MetricName ?? string.Empty,
					MetricNameSpace = criteria.MetricNameSpace ?? string.Empty,
					Operator = criteria.Operator ?? string.Empty,
					Aggregation = criteria.Aggregation ?? string.Empty,
					Threshold = criteria.Threshold
				}
			};
		}

		/// <summary>
		/// The rule's resource type, or else one derived from the metric namespace or the activity log
		/// operation name.
		/// </summary>
		private static string GetImportedResourceType(AzureAlertRuleDetails azureRule)
		{
			var targetResource = azureRule.AlertTemplate?.ResourceType;
			// An explicit resource type on the template wins for every alert type, including log
			// alerts.
			if (!string.IsNullOrEmpty(targetResource))
				return targetResource;

			switch (azureRule.AlertType)
			{
				case AlertType.MetricAlert:
					var criterias = azureRule.MetricAlert?.Criterias;
					return criterias != null && criterias.Count > 0
						? criterias[0].MetricNameSpace ?? string.Empty
						: string.Empty;

				case AlertType.ActivityLog:
					var operationName = azureRule.ActivityLogAlert?.OperationName;
					if (string.IsNullOrEmpty(operationName))
						return string.Empty;

					// Microsoft.Insights/ActivityLogs/write -> Microsoft.Insights/ActivityLogs
					var lastSlash = operationName.LastIndexOf('/');
					// The check lastSlash > 0 means a name with no slash, or only a leading slash,
					// gives an empty string. For example, "a/b/write" gives "a/b".
					return lastSlash > 0 ? operationName.Substring(0, lastSlash) : string.Empty;

				case AlertType.LogAlert:
					return "Microsoft.OperationalInsights/workspaces";

				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// The template name must be unique among the customer's templates, suffixed when it collides.
		/// </summary>
		private static string BuildImportedTemplateName(EnterpriseServerContext db, int userId, string ruleName)
		{
			// Names are limited to 256 characters.
			var baseName = ruleName.Length > 256 ? ruleName.Substring(0, 256) : ruleName;
			var candidate = baseName;

			// The first pass tests the plain name. Each later pass tests the base with the
			// previous counter appended, for example "Backup", then "Backup1", then "Backup2".
			// Each pass queries the database once.
			for (int counter = 1; counter <= 1000; counter++)
			{
				// Uniqueness is scoped to this user's templates only, so other users may already
				// hold the same name.
				var taken = db.AlertsTemplates.Any(t => t.UserId == userId && t.Name == candidate);
				if (!taken)
					return candidate;

				var suffix = counter.ToString("d");
				// The base is trimmed so the suffixed name stays within 256 characters. For
				// example, a 256-character base with suffix "12" is cut to 254 characters before
				// "12" is appended.
				var suffixedBase = baseName.Length + suffix.Length > 256
					? baseName.Substring(0, 256 - suffix.Length)
					: baseName;
				candidate = suffixedBase + suffix;
			}

			// This is reached only when every candidate tried by the loop is already taken.
			throw new ApplicationException($"Could not find a free alert template name for '{ruleName}' after {1000} attempts");
		}

		/// <summary>
		/// Static, so this one-hour interval is shared by all controller instances.
		/// </summary>
		private static readonly TimeSpan AccessDeniedLogInterval = TimeSpan.FromHours(1);
		/// <summary>
		/// A thread-safe map from an int key to a DateTime. Because it is static, its entries
		/// persist across requests for the lifetime of the process.
		/// </summary>
		private static readonly ConcurrentDictionary<int, DateTime> AccessDeniedLoggedAt = new ConcurrentDictionary<int, DateTime>();
	}
}
