using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;

using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.Base.Access;
using TalleRex.Base.Common;
using Utils = TalleRex.Providers.Base.Common.Utils;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureCost;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Sql;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Databases;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		/// <summary>
		/// Using semaphore adds (partial) throttling to max concurrent audit log queries. Additionally we have the resilience
		/// logic for the API calls.
		/// </summary>
		public AuditLogRecord[] GetAuditLogRecords(int itemId, UnifiedAuditLogReportInputDataModel inputData, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings)
		{
			// Check tenant ID
			if (settings.TenantId == null)
			{
				// A missing tenant id returns an empty array instead of throwing, so callers
				// always receive an array.
				_taskManager.Write($"TenantId is null for item id: {itemId}. Cannot retrieve audit logs.");
				return global::System.Array.Empty<AuditLogRecord>();
			}

			// Format "D" yields the 36-character hyphenated GUID without braces, and this same
			// string is passed to every tenant call below.
			var tenantId = settings.TenantId.Value.ToString("D");

			AuditLogQuery query = null;
			// The window runs from the start of the day N days back to the end of today. For
			// example, with GetDataStartWithinLastXDays = 7 it starts at the beginning of the day
			// seven days ago. Zero or negative falls back to the start of yesterday.
			var queryEx = new AuditLogQuery
			{
				DisplayName = $"Query on Time {DateTime.Now:yyyy-MM-dd HH:mm:ss}",
				// Get data beginning yesterday (Midnight) until now
				FilterStartDateTime = inputData.GetDataStartWithinLastXDays > 0
					? DateTime.Now.AddDays(inputData.GetDataStartWithinLastXDays * -1).GetDayStart() // e.g. now - 7 days, etc
					: DateTime.Now.AddDays(-1).GetDayStart(),						 // e.g. midnight yesterday
				FilterEndDateTime = DateTime.Now.GetDayEnd(),												 // e.g. right now
				OperationFilters = inputData.FilterByOperations?.ToArray() ?? global::System.Array.Empty<string>(),  // e.g. 'SearchCreated'
				FreeText = inputData.FreeText,
				UserPrincipalNameFilters = inputData.FilterByUserPrincipalNames
			};
			// The semaphore is looked up by tenant id, so the limit applies across items that
			// share a tenant.
			var semaphore = GetTenantSemaphore(tenantId);

			// Blocks until a slot is available.
			_taskManager.Write($"Waiting for tenant query slot for item id: {itemId}.");
			// Wait has no timeout, so this call can block for as long as other queries on the same
			// tenant hold their slots. The acquire sits before the try so that the finally block
			// only releases a slot this call actually took.
			semaphore.Wait(); 
			_taskManager.Write($"Acquired tenant query slot for item id: {itemId}.");

			// Every return and every rethrow below passes through the finally block, so the slot
			// is released on all paths.
			try
			{
				// Retry loop for query timeouts - Azure blocks simultaneous audit log queries
				// Only retry on query timeout, not on API errors

				var wantedMaxRetryAttempts = 2;
				var auditLogQueryProcessingTimeoutInMinutes = 60;

				var timeout = false;

				// Only Retry on timeout, not on API errors
				for (var queryIteration = 1; queryIteration <= wantedMaxRetryAttempts; queryIteration++)
				{
					if (queryIteration > 1)
					{
						_taskManager.WriteWarning($"Previous audit log query did not complete within {auditLogQueryProcessingTimeoutInMinutes} minutes for item id: {itemId}. Abandoning it and starting query retry {queryIteration} of {wantedMaxRetryAttempts}.");
					}

					// Both values are reset on each outer iteration. Otherwise a query abandoned
					// in the previous iteration, or its timeout flag, would carry over into the
					// fresh attempt.
					query = null;
					timeout = false;

					// Handle transient API errors (5xx, 429 TooManyRequests) with retries
					try
					{
						var apiAttempt = 0;
						// Only errors whose text carries one of these four markers count as
						// retryable here: at most 3 runs with 15000 ms given as the wait. Any
						// other error leaves this method without the empty-result fallback below.
						Utils.RepeatingRunAttempts(3, 15000, new string[] { "GatewayTimeout", "BadGateway", "ServiceUnavailable", "TooManyRequests" }, () =>
						{
							apiAttempt++;
							if (apiAttempt > 1)
							{
								_taskManager.Write($"Attempt {apiAttempt} - GetAuditLogQuery. Item id: '{itemId}'.");
							}

							query = mos.CreateAuditLogQuery(tenantId, queryEx);

							if (query == null)
							{
								_taskManager.WriteWarning($"Query is null for item id: {itemId}. Cannot retrieve audit logs.");
								return;
							}
							else
							{
								_taskManager.Write($"Query created with id: '{query.Id}' for item id: {itemId}.");
							}

							return;
						});
					}
					catch (BusinessErrorException be) when (be.Errors.Any(m =>
						m.Message.Contains("GatewayTimeout", StringComparison.InvariantCultureIgnoreCase) ||
						m.Message.Contains("BadGateway", StringComparison.InvariantCultureIgnoreCase) ||
						m.Message.Contains("ServiceUnavailable", StringComparison.InvariantCultureIgnoreCase) ||
						m.Message.Contains("TooManyRequests", StringComparison.InvariantCultureIgnoreCase)))
					{
						// Transient Graph API connectivity issue after all retries (GatewayTimeout 504, BadGateway 502,
						// ServiceUnavailable 503, or TooManyRequests 429) - log warning and return empty
						// This is expected intermittent behavior with Azure/Graph API - not an actual error
						_taskManager.WriteWarning($"Graph API connectivity issue (BadGateway/GatewayTimeout/ServiceUnavailable/TooManyRequests) for item ID: {itemId}. Unable to retrieve audit logs at this time.");
						return global::System.Array.Empty<AuditLogRecord>();
					}

					// A create call that returned null ends the whole method with no records. It
					// does not start another outer attempt.
					if (query == null)
					{
						return global::System.Array.Empty<AuditLogRecord>();
					}

					// Abandon a query that has not completed after AuditLogQueryProcessingTimeoutInMinutes and create a new one
					var getQueryAttempt = 1;
					var failedGetQueryAttempts = 0;
					var maxGetQueryAttempts = 10;
					// UtcNow is used so that local clock shifts, such as daylight saving changes,
					// do not stretch or shorten the elapsed time.
					var queryStartUtc = DateTime.UtcNow;

					do
					{
						// Now sleep while the query is processing
						if (getQueryAttempt > 1)
						{
							global::System.Threading.Tasks.Task.Delay(15000).Wait();
						}

						// Check elapsed time — if exceeded, abandon this query and start a fresh one
						var elapsed = DateTime.UtcNow - queryStartUtc;
						// The timeout is checked before each poll, so an expired query gets no
						// further status request. 60 minutes is 3,600,000 ms. Polling every 15 s
						// allows about 240 polls per query, and two attempts can hold the tenant
						// slot for roughly two hours.
						if (elapsed.TotalMilliseconds >= auditLogQueryProcessingTimeoutInMinutes * 60000)
						{
							_taskManager.WriteWarning($"Audit log query '{query.Id}' did not complete within {auditLogQueryProcessingTimeoutInMinutes} minutes for item id: {itemId}. Last status: '{query.Status}'. Cancelling this query on Azure.");
							try
							{
								// Tell Azure AD to cancel the running query so it does not block the next one
								mos.DeleteAuditLogQuery(tenantId, query.Id);
								_taskManager.Write($"Cancelled audit log query '{query.Id}' on Azure for item id: {itemId}.");
							}
							catch (global::System.Exception cancelEx)
							{
								_taskManager.WriteWarning($"Failed to cancel audit log query '{query.Id}' on Azure for item id: {itemId}. {cancelEx.Message}");
							}
							timeout = true;
							// timeout stays true, so the outer loop makes a new query. If this was
							// the last attempt, the check after the loop reports it.
							break; // Exit do-while, outer for loop will start a fresh query
						}

						try
						{
							// Use the query - fetch the latest status
							var refreshedQuery = mos.GetAuditLogQuery(tenantId, query.Id);
							if (refreshedQuery == null)
							{
								// Null responses and caught errors share one counter. With the
								// limit at 10, the 11th failure gives up, so up to 11 failed polls
								// are allowed per query.
								failedGetQueryAttempts++;
								if (failedGetQueryAttempts > maxGetQueryAttempts)
								{
									_taskManager.WriteWarning($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. No query returned for '{query.Id}', item id: {itemId}, after {maxGetQueryAttempts} attempts. Unable to retrieve audit logs.");
									return global::System.Array.Empty<AuditLogRecord>();
								}
								else
								{
									_taskManager.Write($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. No query returned for '{query.Id}', item id: {itemId}. Retrying...");
									getQueryAttempt++;
									// In a do-while, continue jumps to the while test. That test
									// uses the last known status of the query, so an empty poll
									// does not end the loop while the query is notStarted or
									// running.
									continue;
								}
							}
							query = refreshedQuery;
							_taskManager.Write($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. Query '{query.Id}' status is '{query.Status}' for item id: {itemId}.");
						}
						catch (BusinessErrorException be) when (be.Errors.Any(m =>
							m.Message.Contains("NotFound", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("GatewayTimeout", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("BadGateway", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("ServiceUnavailable", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("TooManyRequests", StringComparison.InvariantCultureIgnoreCase)))
						{
							// Handle transient errors for polling - retry instead of terminating
							// NotFound: query record initializing, request timed out (504), BadGateway (502),
							// ServiceUnavailable (503), or TooManyRequests (429)
							var isNotFound = be.Errors.Any(m => m.Message.Contains("NotFound", StringComparison.InvariantCultureIgnoreCase));
							var errorReason = isNotFound
								? $"Query '{query.Id}' not found for item Id: {itemId}. Still initializing."
								: $"Graph API connectivity issue (BadGateway/GatewayTimeout/ServiceUnavailable/TooManyRequests) for item ID: {itemId}. Retrying...";

							_taskManager.Write($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. {errorReason}");
							failedGetQueryAttempts++;
							if (failedGetQueryAttempts > maxGetQueryAttempts)
							{
								var finalMessage = isNotFound
									? $"Query '{query.Id}' not found for item id: {itemId}. Query has expired - unable to retrieve audit logs."
									: $"Graph API connectivity issue (BadGateway/GatewayTimeout/ServiceUnavailable/TooManyRequests) for item ID: {itemId}. Unable to retrieve audit logs after {maxGetQueryAttempts} attempts.";
								_taskManager.WriteWarning($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. {finalMessage}");
								return global::System.Array.Empty<AuditLogRecord>();
							}
						}
						catch (global::System.Exception ex)
						{
							_taskManager.WriteWarning($"Attempt {getQueryAttempt:N0} - GetAuditLogQuery. Error on retrieving query '{query.Id}' for item id: {itemId}. Details: {Newtonsoft.Json.JsonConvert.SerializeObject(ex)}");
							failedGetQueryAttempts++;
							if (failedGetQueryAttempts > maxGetQueryAttempts)
							{
								// A bare throw keeps the original stack trace, and the semaphore
								// is still released by the finally block.
								throw;
							}
						}


						getQueryAttempt++;
					} while ((query.Status.EqualsCI("notStarted") || query.Status.EqualsCI("running")));

					// If successful, exit the entire for loop
					if (!timeout)
					{
						break;
					}
					// If timeout, the for loop continues to the next iteration and creates a new query
				}

				// Check if all retries resulted in timeouts
				if (timeout)
				{
					_taskManager.WriteError($"Audit log query did not complete after {wantedMaxRetryAttempts} attempts of {auditLogQueryProcessingTimeoutInMinutes} minutes each for item id: {itemId}. Azure appears to be stuck processing the query.");
					return global::System.Array.Empty<AuditLogRecord>();
				}

				// At this point query is non-null, because every path that leaves query null
				// returns earlier.
				if (!query.Status.EqualsCI("succeeded"))
				{
					_taskManager.WriteWarning($"Query status is not succeeded: '{query.Status}'. Cannot retrieve audit logs.");
					return global::System.Array.Empty<AuditLogRecord>();
				}
				else
				{
					// Retrieve the data from the query - with resilience

					_taskManager.Write($"Retrieving records for query '{query.Id}', item id: {itemId}.");

					List<AuditLogRecord> records = null;
					// Retrieve the records with retries for NotFound or transient Graph API errors
					for (var recordAttempt = 1; recordAttempt <= 3; recordAttempt++)
					{
						try
						{
							// A null result is kept as null and reported as "no records" below,
							// not retried.
							records = mos.GetAuditLogRecords(tenantId, query.Id)?.ToList();
							break;
						}
						catch (BusinessErrorException be) when (be.Errors.Any(m =>
							m.Message.Contains("NotFound", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("GatewayTimeout", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("BadGateway", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("ServiceUnavailable", StringComparison.InvariantCultureIgnoreCase) ||
							m.Message.Contains("TooManyRequests", StringComparison.InvariantCultureIgnoreCase)))
						{
							// Transient error (404 NotFound, 429 TooManyRequests) or Graph API connectivity issue
							// (5xx upstream failures) - retry, and once retries are exhausted log warning and return empty
							var isNotFound = be.Errors.Any(m => m.Message.Contains("NotFound", StringComparison.InvariantCultureIgnoreCase));
							var errorReason = isNotFound
								? $"Query '{query.Id}' records not found for item id: {itemId}"
								: $"Graph API connectivity issue (BadGateway/GatewayTimeout/ServiceUnavailable/TooManyRequests) for item ID: {itemId}";

							// Attempts 1 and 2 retry at once, with no wait. The 3rd failure
							// returns empty.
							if (recordAttempt < 3)
							{
								_taskManager.Write($"Attempt {recordAttempt} - GetAuditLogRecords. {errorReason}. Retrying...");
								continue;
							}
							else
							{
								_taskManager.WriteWarning($"Attempt {recordAttempt} - GetAuditLogRecords. {errorReason}. Unable to retrieve audit logs.");
								return global::System.Array.Empty<AuditLogRecord>();
							}
						}
						catch (global::System.Exception ex)
						{
							_taskManager.WriteWarning($"Attempt {recordAttempt} - GetAuditLogRecords. Error retrieving records from query '{query.Id}' for item id: {itemId}. {ex.Message}. ");
							// Errors without a transient marker are also retried, but after the
							// 3rd they are rethrown instead of returning empty.
							if (recordAttempt >= 3)
							{
								throw;
							}
						}
					}

					_taskManager.Write($"Query succeeded with id: '{query.Id}' for item id: {itemId}.");

					// Null and empty give the same empty array, so callers cannot tell them apart.
					if (records == null || records.Count == 0)
					{
						_taskManager.WriteWarning($"No audit log records found for item id: {itemId}.");
						return global::System.Array.Empty<AuditLogRecord>();
					}
					else
					{
						_taskManager.Write($"Retrieved {records.Count:N0} audit log records for item id: {itemId}.");
						return records.ToArray();
					}
				}
			}
			finally
			{
				// Release the concurrency slot so the next queued query can proceed
				semaphore.Release();
				_taskManager.Write($"Released tenant query slot for item id: {itemId}.");
			}

		}

		#region Azure

		/// <summary>
		/// Microsoft OLS Service - Before using this function, the IMicrosoftOnlineServicesController instance should hold the context of a single tenant, 
		/// as we are using the Provisioning Service Principal to access the tenant, not MS-CSP. 
		/// </summary>
		public AzureResource[] GetTenantAzureResources(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			// The resource array from the service is returned unchanged, with no null replacement.
			return mos.GetAzureResources(settings);
		}

		/// <summary>
		/// Microsoft OLS Service - Paginated version of GetTenantAzureResources.
		/// Uses server-side pagination via Azure Resource Graph API.
		/// </summary>
		public AzureResourcesPage GetTenantAzureResourcesPage(int itemId, int pageSize, int pageIndex)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			var page = mos.GetAzureResourcesPage(settings, pageSize, pageIndex);
			// Null safety: ensure Items is not null if the API call failed
			if (page == null)
			{
				// Callers can rely on Items being non-null. The other page fields keep their
				// default values when the call returned nothing.
				page = new AzureResourcesPage { Items = global::System.Array.Empty<AzureResource>() };
			}
			return page;
		}

		/// <summary>
		/// Microsoft OLS Service - Get only Azure Storage Accounts across all resource groups in the subscription.
		/// </summary>
		public AzureResource[] GetTenantAzureStorageAccountResources(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureResource>();
			}

			// Get storage accounts from Resource Manager
			var resources = mos.GetAzureResources(settings);
			// Type is compared with EqualsCI, so the casing of the resource type string does not
			// matter.
			var storageAccounts = resources
				.Where(r => r.Type.EqualsCI("Microsoft.Storage/storageAccounts"))
				.ToArray();

			return storageAccounts;
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch full Azure Storage Account inventory from tenant subscription.
		/// </summary>
		public AzureStorageAccountsItem[] GetTenantStorageAccounts(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureStorageAccountsItem>();
			}

			// Fetch storage account inventory from Azure RM API
			var storageAccounts = mos.GetStorageAccounts(settings);
			return storageAccounts ?? global::System.Array.Empty<AzureStorageAccountsItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch blob container inventory for one storage account.
		/// </summary>
		public AzureStorageContainerItem[] GetTenantStorageContainers(int itemId, string resourceGroupName, string accountName)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureStorageContainerItem>();
			}

			// Fetch blob container inventory from Azure RM API
			var containers = mos.GetStorageContainers(settings, resourceGroupName, accountName);
			return containers ?? global::System.Array.Empty<AzureStorageContainerItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch storage account data protection settings (retention policies).
		/// </summary>
		public AzureStorageDataProtection GetTenantStorageDataProtection(int itemId, string resourceGroupName, string accountName)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				// Unlike the array methods, single-object methods return null when there is no
				// Azure plan, so callers must check for null.
				return null;
			}

			// Fetch data protection settings from Azure RM API
			return mos.GetStorageDataProtection(settings, resourceGroupName, accountName);
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure SQL Server inventory from tenant subscription.
		/// </summary>
		public AzureSqlServerItem[] GetTenantSqlServers(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureSqlServerItem>();
			}

			// Fetch SQL Server inventory from Azure RM API
			var sqlServers = mos.GetSqlServers(settings);
			return sqlServers ?? global::System.Array.Empty<AzureSqlServerItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Advisor Cost recommendations filtered natively by category.
		/// </summary>
		public AzureAdvisorRecommendationItem[] GetTenantAdvisorRecommendations(int itemId, string category)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureAdvisorRecommendationItem>();
			}

			// Fetch Advisor recommendations from Azure RM API
			var recommendations = mos.GetAdvisorRecommendationsByCategory(settings, string.IsNullOrWhiteSpace(category) ? "Cost" : category);
			return recommendations ?? global::System.Array.Empty<AzureAdvisorRecommendationItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Cost Management historical billing usage.
		/// </summary>
		public AzureCostQueryResult GetTenantAzureCosts(int itemId, DateTime from, DateTime to, string groupDimension, string groupTagKey, bool daily, bool amortized)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			// Returns null when there is no Azure plan. Otherwise the service result is passed
			// through as is, which may also be null.
			if (settings.OrganizationAzureSettings?.AzurePlanId == null) return null;
			return mos.GetAzureCosts(settings, from, to, groupDimension, groupTagKey, daily, amortized);
		}

		/// <summary>
		/// Microsoft OLS Service - Metric telemetry for a single Azure resource from Azure Monitor.
		/// </summary>
		public AzureMetricQueryResult GetTenantAzureResourceMetrics(int itemId, string resourceId, string metricNames, string aggregation, DateTime from, DateTime to, string interval, string filter, int top, string orderBy)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			if (settings.OrganizationAzureSettings?.AzurePlanId == null) return null;
			// A blank aggregation falls back to "Average". A blank interval falls back to "PT1H",
			// an ISO 8601 duration of one hour.
			return mos.GetAzureResourceMetrics(settings, resourceId, metricNames, string.IsNullOrWhiteSpace(aggregation) ? "Average" : aggregation, from, to, string.IsNullOrWhiteSpace(interval) ? "PT1H" : interval, filter, top, orderBy);
		}

		/// <summary>
		/// Microsoft OLS Service - Blob storage usage grouped by access tier for a storage account.
		/// </summary>
		public AzureStorageTierUsage GetTenantStorageTierUsage(int itemId, string resourceGroupName, string accountName)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			if (settings.OrganizationAzureSettings?.AzurePlanId == null) return null;
			return mos.GetStorageTierUsage(settings, resourceGroupName, accountName);
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Reservation purchase recommendations from Cost Management.
		/// </summary>
		public AzureReservationRecommendationItem[] GetTenantReservationRecommendations(int itemId, string lookBackPeriod)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureReservationRecommendationItem>();
			}

			// Fetch reservation recommendations from Azure RM API
			var recommendations = mos.GetReservationRecommendations(settings, lookBackPeriod);
			return recommendations ?? global::System.Array.Empty<AzureReservationRecommendationItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Purchased Partner Reservations under Billing Account.
		/// </summary>
		public AzureReservationItem[] GetPartnerReservations(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			// No Azure plan check is made here, because partner reservations are read regardless
			// of the tenant's plan. Only a null result is turned into an empty array.
			return mos.GetPartnerReservations(settings) ?? global::System.Array.Empty<AzureReservationItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Partner Reservation utilization trend records.
		/// </summary>
		public AzureReservationUtilizationItem[] GetPartnerReservationUtilization(int itemId, string reservationOrderId, string reservationId, bool daily, DateTime from, DateTime to)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
			// Like partner reservations, this runs without the Azure plan check, and null becomes
			// an empty array.
			return mos.GetPartnerReservationUtilization(settings, reservationOrderId, reservationId, daily, from, to) ?? global::System.Array.Empty<AzureReservationUtilizationItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure SQL Server firewall rules for a server.
		/// </summary>
		public AzureSqlFirewallRuleItem[] GetTenantSqlServerFirewallRules(int itemId, string resourceGroupName, string serverName)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureSqlFirewallRuleItem>();
			}

			// Fetch SQL Server firewall rules from Azure RM API
			var rules = mos.GetSqlServerFirewallRules(settings, resourceGroupName, serverName);
			return rules ?? global::System.Array.Empty<AzureSqlFirewallRuleItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Defender for Cloud pricing tiers for all resource providers.
		/// </summary>
		public AzureDefenderPlanItem[] GetTenantDefenderPlans(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureDefenderPlanItem>();
			}

			// Fetch Defender plans from Azure Security Center API
			var plans = mos.GetDefenderPlans(settings);
			return plans ?? global::System.Array.Empty<AzureDefenderPlanItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Secure Score summary from Defender for Cloud.
		/// </summary>
		public AzureDefenderSecureScore GetTenantDefenderSecureScore(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return null;
			}

			// Fetch Defender Secure Score from Azure Management API
			return mos.GetDefenderSecureScore(settings);
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Defender for Cloud security compliance assessments.
		/// </summary>
		public AzureDefenderAssessmentItem[] GetTenantDefenderAssessments(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureDefenderAssessmentItem>();
			}

			// Fetch Defender assessments from Azure Management API
			var assessments = mos.GetDefenderAssessments(settings);
			return assessments ?? global::System.Array.Empty<AzureDefenderAssessmentItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Defender for Cloud active security contacts.
		/// </summary>
		public AzureDefenderSecurityContactItem[] GetTenantDefenderSecurityContacts(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureDefenderSecurityContactItem>();
			}

			// Fetch security contacts from Azure Management API
			var contacts = mos.GetDefenderSecurityContacts(settings);
			return contacts ?? global::System.Array.Empty<AzureDefenderSecurityContactItem>();
		}

		/// <summary>
		/// Microsoft OLS Service - Fetch Azure Database for MySQL Flexible Servers.
		/// </summary>
		public AzureMySqlServerItem[] GetTenantMySqlFlexibleServers(int itemId)
		{
			var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);

			// Check if tenant has Azure plan (subscription)
			if (settings.OrganizationAzureSettings?.AzurePlanId == null)
			{
				return global::System.Array.Empty<AzureMySqlServerItem>();
			}

			// Fetch MySQL Flexible Servers from Azure RM API
			var servers = mos.GetMySqlFlexibleServers(settings);
			return servers ?? global::System.Array.Empty<AzureMySqlServerItem>();
		}

		#endregion

	}
}
