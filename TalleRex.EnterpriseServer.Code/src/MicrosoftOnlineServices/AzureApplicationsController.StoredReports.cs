/*
 * Builds two reports from the stored application snapshot, credential expirations and consented
 * applications, by joining tenant link rows with the application catalog for the requested item
 * ids. Each item's organization name is resolved and used to sort the rows by tenant. Expiration
 * rows can then be laid out as three Excel columns, with a heading row before each organization
 * group and past dates marked red. Permission text for the consent report comes from
 * FormatStoredPermissions, and names are looked up through a cache created per report call.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	using System;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using TalleRex.EnterpriseServer.Code.Data;
	using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
	using TalleRex.EnterpriseServer.Code.HostedSolution;
	using TalleRex.EnterpriseServer.Code.Reports;
	using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

	public partial class AzureApplicationsController : IAzureApplicationsController
	{
		/// <summary>
		/// Credential expiration summary built from the stored application snapshot,
		/// sorted by customer name and then by expiration date.
		/// </summary>
		private List<StoredExpirationRow> GetStoredExpirationReportData(List<int> scopeItemIds)
		{
			// An empty scope returns early without opening a database context.
			if (scopeItemIds.Count == 0)
			{
				return new List<StoredExpirationRow>();
			}

			using var db = _dbContextFactory.Create();
			// Links with no credential expiration are filtered out in the query, so the
			// null-forgiving Value read below cannot throw.
			var joined = (from l in db.AzureApplicationTenantLink
						  join c in db.AzureApplicationCatalog on l.ApplicationId equals c.Id
						  where scopeItemIds.Contains(l.ItemId) && l.EarliestCredentialExpirationUtc != null
						  select new
						  {
							  l.ItemId,
							  c.DisplayName,
							  l.ResourceType,
							  l.EarliestCredentialExpirationUtc,
						  })
				.ToList();

			// The cache lives only for this call, so each distinct item id costs one organization
			// lookup per report.
			var nameCache = new Dictionary<int, string>();
			// The numeric resource type is cast to the enum and its name is used; an undefined
			// value prints as the number.
			return joined
				.Select(r => new StoredExpirationRow
				{
					CustomerName = this.CustomerName(nameCache, r.ItemId),
					DisplayName = r.DisplayName,
					ResourceType = ((ApplicationResourceType)r.ResourceType).ToString(),
					ExpirationUtc = r.EarliestCredentialExpirationUtc!.Value,
				})
				.OrderBy(r => r.CustomerName, StringComparer.OrdinalIgnoreCase)
				.ThenBy(r => r.ExpirationUtc)
				.ToList();
		}

		/// <summary>
		/// A heading is inserted whenever the customer name changes from the previous row, so rows
		/// must arrive grouped by name. The comparison is case-sensitive while the data method
		/// sorts case-insensitively, so names differing only in case get separate headings.
		/// </summary>
		internal static IEnumerable<ExcelSheetColumn> GenerateStoredExpirationExcelReportData(
			IEnumerable<StoredExpirationRow> rows, DateTime nowUtc)
		{
			var names = new ExcelSheetColumn { Name = "Application", Width = 40, Values = new List<string>() };
			var types = new ExcelSheetColumn { Name = "Resource Type", Width = 20, Values = new List<string>() };
			var timestamps = new ExcelSheetColumn { Name = "Earliest Expiration", Width = 20, Values = new List<string>() };

			string? previousTenantName = null;
			foreach (var row in rows)
			{
				// Example: customers A, A, B give a heading for A, two rows, a heading for B and
				// one row, so five values per column.
				if (previousTenantName == null || row.CustomerName != previousTenantName)
				{
					previousTenantName = row.CustomerName;
					names.Values.Add(ExcelReportGenerator.Bold + "Organization: " + previousTenantName);
					// Blank cells keep all three columns the same length so rows stay aligned.
					types.Values.Add(string.Empty);
					timestamps.Values.Add(string.Empty);
				}

				names.Values.Add(row.DisplayName ?? string.Empty);
				types.Values.Add(row.ResourceType ?? string.Empty);
				// Dates earlier than nowUtc get the Red prefix; every date is converted to local
				// time and printed as a short date.
				timestamps.Values.Add($"{(row.ExpirationUtc < nowUtc ? ExcelReportGenerator.Red : string.Empty)}{row.ExpirationUtc.ToLocalTime():d}");
			}

			return new List<ExcelSheetColumn> { names, types, timestamps };
		}

		/// <summary>
		/// Consented application summary built from the stored application snapshot,
		/// sorted by tenant name and then by application name.
		/// </summary>
		private List<ConsentedAppReportItem> GetStoredConsentedAppsReportData(List<int> scopeItemIds)
		{
			if (scopeItemIds.Count == 0)
			{
				return new List<ConsentedAppReportItem>();
			}

			using var db = _dbContextFactory.Create();
			// Links with neither permission JSON are excluded in the query; rows whose formatted
			// permission text is empty are removed after formatting.
			var joined = (from l in db.AzureApplicationTenantLink
						  join c in db.AzureApplicationCatalog on l.ApplicationId equals c.Id
						  where scopeItemIds.Contains(l.ItemId)
							 && (l.ConfiguredPermissions != null || l.GrantedPermissions != null)
						  select new
						  {
							  l.ItemId,
							  c.DisplayName,
							  l.ConfiguredPermissions,
							  l.GrantedPermissions,
							  l.AdminConsented,
							  l.EarliestCredentialExpirationUtc,
							  l.Justification,
							  l.InternalNotes,
						  })
				.ToList();

			var nameCache = new Dictionary<int, string>();
			// Justification falls back to InternalNotes when it is null or whitespace.
			var items = joined
				.Select(r => new ConsentedAppReportItem
				{
					TenantName = this.CustomerName(nameCache, r.ItemId),
					ApplicationName = r.DisplayName,
					Permissions = FormatStoredPermissions(r.ConfiguredPermissions, r.GrantedPermissions),
					AdminConsented = r.AdminConsented,
					Expiration = r.EarliestCredentialExpirationUtc?.ToLocalTime().ToString("d") ?? string.Empty,
					Justification = string.IsNullOrWhiteSpace(r.Justification) ? r.InternalNotes : r.Justification,
				})
				.Where(r => !string.IsNullOrEmpty(r.Permissions))
				.OrderBy(r => r.TenantName, StringComparer.OrdinalIgnoreCase)
				.ThenBy(r => r.ApplicationName, StringComparer.OrdinalIgnoreCase)
				.ToList();
			return items;
		}

		/// <summary>
		/// Combines stored application permissions and delegated scopes; both are
		/// labelled only when both are present.
		/// </summary>
		internal static string FormatStoredPermissions(string? configuredPermissionsJson, string? grantedPermissionsJson)
		{
			// Example: application permissions "X" and delegated scopes "y" give "Application: X;
			// Delegated: y"; with only one present, its text is returned unlabelled.
			var applicationPermissions = FormatApplicationPermissions(configuredPermissionsJson);
			var delegatedScopes = FormatDelegatedScopes(grantedPermissionsJson);

			var combined = string.Empty;
			if (!string.IsNullOrEmpty(applicationPermissions))
			{
				combined = applicationPermissions;
				if (!string.IsNullOrEmpty(delegatedScopes))
				{
					combined = "Application: " + applicationPermissions + "; Delegated: " + delegatedScopes;
				}
			}
			else
			{
				combined = delegatedScopes;
			}

			return combined;
		}

		private string CustomerName(Dictionary<int, string> cache, int itemId)
		{
			if (!cache.TryGetValue(itemId, out var name))
			{
				// A missing organization is cached as an empty string, so it is not queried again
				// and sorts first.
				name = this._organizationController.Value.GetOrganization(itemId)?.Name ?? string.Empty;
				cache[itemId] = name;
			}

			return name;
		}
	}
}
