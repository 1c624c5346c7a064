/*
 * Creates ConnectWise tickets for backup failures and connector health problems, stores Defender
 * incident and security recommendation records, and deactivates ConnectWise company sites and
 * contacts when a location or user is removed. The ticket methods share one order of steps. They
 * read and verify the policy settings, map the organization to its linked company, and search that
 * company's open tickets by summary prefix. A new ticket is created only when that search finds
 * nothing. The record methods wrap each call in a task-manager task, log the key parameters, and
 * log and rethrow any exception. The sync methods build a fresh API client from the policy
 * settings, but only after several opt-out checks pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SmileBack;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Code.Common;
using ConnectWiseProxy.GeneratedProxy;

namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
	public partial class ConnectWiseController : IConnectWiseController
	{
		private const string TicketNote_StatusWasChangedBecauseContactWentInactive = "Ticket status was changed because contact went inactive.";
		private const string TicketNote_ContactWentInactive = "Ticket contact went inactive.";

		/// <summary>
		/// Dependencies wrapped in Defer are reached through .Value at each use rather than being
		/// held directly.
		/// </summary>
		private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
			private readonly ITaskManager _taskManager;
			private readonly Defer<IOrganizationController> _organizationController;
			private readonly Defer<IConnectWiseDbConnector> _connectWiseDbConnector;
			private readonly Defer<IUserController> _userController;
			private readonly IDataProvider _dataProvider;
			private readonly Defer<IPackageController> _packageController;
			private readonly Defer<ISystemController> _systemController;
			private readonly IDbContextFactory _dbContextFactory;
			private readonly IHttpClientFactory _httpClientFactory;
			private readonly ISmileBackController _smileBackController;
			private readonly IMemoryCache _memoryCache;
			private readonly SecurityContext _securityContext;
			private ConnectWiseApiClient _client;
		private const int UserReportAnalysisId = 0;

		private const string NotAccessibleStatus = "Not accessible to the ConnectWise API member";

		private const string M365BackupTicketSummaryPrefix = "Microsoft 365 Backup protection issue";
		private const int RecentlyClosedWindowDays = 30;
		private const string QUOTE = "'";
		internal const string EscalationNotePrefix = "[ESCALATION]";
		internal const string AlreadyEscalatedMessage = "This ticket has already been escalated. Our team is on it.";
		/// <summary>
		/// 26214400 is 25 × 1024 × 1024 bytes.
		/// </summary>
		private const int MaxAttachmentBytes = 26214400;

		public async Task EnsureBackupFailureTicketAsync(
			int orgItemId,
			BackupFailureCategory category,
			IEnumerable<BackupReportFailureItem> failedItems)
		{
			// Materialized once so the count check, the log messages and the description builder
			// all see the same items without enumerating the input again.
			var failureList = failedItems.ToList();
			if (failureList.Count == 0)
				return;

			var policySettings = _connectWisePolicy.Value.GetSettings();
			// When the integration isn't configured the method logs and returns without throwing,
			// so callers can invoke it unconditionally.
			if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(policySettings))
			{
				_taskManager.Write(
					$"EnsureBackupFailureTicketAsync: ConnectWise integration isn't configured — skipping ({category}, {failureList.Count} failed item(s)).");
				return;
			}

			// A null company means the organization has no linked ConnectWise company, and no
			// ticket can be filed.
			var companyRef = await GetCustomerCompanyForOrgAsync(orgItemId);
			if (companyRef == null)
			{
				_taskManager.Write(
					$"EnsureBackupFailureTicketAsync: OrgItemId={orgItemId} has no linked ConnectWise company — skipping ({category}, {failureList.Count} failed item(s)).");
				return;
			}

			// Dedup by summary prefix among this company's open tickets.
			var summaryPrefix = $"Backup failure ({category})";

			var client = GetConnectWiseApiClient();

			// For category AzureBackup the prefix is "Backup failure (AzureBackup)", so each
			// category gets its own open ticket per company, and later runs match the summary
			// built below.
			var existingTickets = await client.GetOpenTicketsBySummaryPrefixAsync(
				companyRef.Identifier,
				summaryPrefix);

			// The property pattern matches only a non-null list with at least one ticket, so a
			// null search result is treated as no duplicate and a ticket is created.
			if (existingTickets is { Count: > 0 })
			{
				_taskManager.Write(
					$"EnsureBackupFailureTicketAsync: an open ticket already exists for company '{companyRef.Identifier}' ({category}) — skipping (ticket #{existingTickets[0].Id}).");
				return;
			}

			// Falls back to the company identifier when the lookup returns null or a company
			// without a name, so the summary always has a name.
			var companyDisplayName = (await client.GetCompanyAsync(companyRef.Identifier))?.Name ?? companyRef.Identifier;

			// If policySettings is null, the board, type, subtype and priority become empty
			// strings and BudgetHours stays null.
			var ticketModel = new ConnectWiseApiCreateTicketModel
			{
				CompanyIdentifier = companyRef.Identifier,
				Summary = $"{summaryPrefix} - {companyDisplayName}",
				InitialDescription = BuildTicketDescription(category, failureList),
					BoardName = policySettings?.TicketBackupFailureBoardName ?? string.Empty,
					TypeName = policySettings?.TicketBackupFailureTypeName ?? string.Empty,
					SubTypeName = policySettings?.TicketBackupFailureSubTypeName ?? string.Empty,
					PriorityName = policySettings?.TicketBackupFailurePriorityName ?? string.Empty,
					BudgetHours = policySettings?.TicketBackupFailureBudgetHours
				};

			var ticketId = await CreateTicketAsync(ticketModel);

			_taskManager.Write(
				$"EnsureBackupFailureTicketAsync: created ConnectWise ticket #{ticketId} for company '{companyRef.Identifier}' ({category}, {failureList.Count} failed item(s)), board '{ticketModel.BoardName}', priority '{ticketModel.PriorityName}'.");
		}

		private static string BuildTicketDescription(BackupFailureCategory category, List<BackupReportFailureItem> failures)
		{
			// Every category other than AzureBackup is labelled Veeam in the description.
			var platform = category == BackupFailureCategory.AzureBackup ? "Azure Backup" : "Veeam";
			var sb = new StringBuilder();
			sb.AppendLine($"{platform} reported the following failed/warning backup items:");
			sb.AppendLine();
			foreach (var f in failures)
			{
				// One bullet per item; for example, ObjectName "Mailbox1", ObjectType "User",
				// Result "Failed" and Reason "Timeout" give "- Mailbox1 (User): Failed - Timeout".
				sb.AppendLine($"- {f.ObjectName} ({f.ObjectType}): {f.Result} - {f.Reason}");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Follows the same steps as EnsureBackupFailureTicketAsync, but with a fixed prefix. As a
		/// result, a company has at most one open connector health ticket, whatever the failure
		/// categories.
		/// </summary>
		public async Task EnsureConnectorAuthFailureTicketAsync(int orgItemId, IEnumerable<ConnectorAuthFailure> failures)
		{
			var failureList = failures.ToList();
			if (failureList.Count == 0)
				return;

			var policySettings = _connectWisePolicy.Value.GetSettings();
			if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(policySettings))
			{
				_taskManager.Write(
					$"EnsureConnectorAuthFailureTicketAsync: ConnectWise integration isn't configured — skipping (OrgItemId={orgItemId}, {failureList.Count} failing connection(s)).");
				return;
			}

			var companyRef = await GetCustomerCompanyForOrgAsync(orgItemId);
			if (companyRef == null)
			{
				_taskManager.Write(
					$"EnsureConnectorAuthFailureTicketAsync: OrgItemId={orgItemId} has no linked ConnectWise company — skipping ({failureList.Count} failing connection(s)).");
				return;
			}

			var client = GetConnectWiseApiClient();

			var existingTickets = await client.GetOpenTicketsBySummaryPrefixAsync(
				companyRef.Identifier,
				"Connector health issue");

			if (existingTickets is { Count: > 0 })
			{
				_taskManager.Write(
					$"EnsureConnectorAuthFailureTicketAsync: an open ticket already exists for company '{companyRef.Identifier}' — skipping (ticket #{existingTickets[0].Id}).");
				return;
			}

			var companyDisplayName = (await client.GetCompanyAsync(companyRef.Identifier))?.Name ?? companyRef.Identifier;

			var ticketModel = new ConnectWiseApiCreateTicketModel
			{
				CompanyIdentifier = companyRef.Identifier,
				Summary = $"Connector health issue - {companyDisplayName}",
				InitialDescription = BuildTicketDescription(failureList),
				BoardName = policySettings?.TicketConnectorAuthFailureBoardName ?? string.Empty,
				TypeName = policySettings?.TicketConnectorAuthFailureTypeName ?? string.Empty,
				SubTypeName = policySettings?.TicketConnectorAuthFailureSubTypeName ?? string.Empty,
				PriorityName = policySettings?.TicketConnectorAuthFailurePriorityName ?? string.Empty,
				BudgetHours = policySettings?.TicketConnectorAuthFailureBudgetHours
			};

			var ticketId = await CreateTicketAsync(ticketModel);

			_taskManager.Write(
				$"EnsureConnectorAuthFailureTicketAsync: created ConnectWise ticket #{ticketId} for company '{companyRef.Identifier}' ({failureList.Count} issue(s)), board '{ticketModel.BoardName}', priority '{ticketModel.PriorityName}'.");
		}

		private static string BuildTicketDescription(List<ConnectorAuthFailure> failures)
		{
			var sb = new StringBuilder();
			sb.AppendLine("The connector auth health monitor found the following connector health issues:");
			sb.AppendLine();
			foreach (var f in failures)
			{
				// Each line carries the failure category in brackets, then the connector name, the
				// connection name and the error text.
				sb.AppendLine($"- [{f.Category}] {f.ConnectorDisplayName} ({f.ConnectionDisplayName}): {f.ErrorMessage}");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only stores the injected dependencies; it does no null checks or other work.
		/// </summary>
		public ConnectWiseController(
			Defer<IConnectWisePolicy> connectWisePolicy,
			ITaskManager taskManager,
			Defer<IOrganizationController> organizationController,
			Defer<IConnectWiseDbConnector> connectWiseDbConnector,
			Defer<IUserController> userController,
			IDataProvider dataProvider,
			Defer<IPackageController> packageController,
			IDbContextFactory dbContextFactory,
			IHttpClientFactory httpClientFactory,
			ISmileBackController smileBackController,
			IMemoryCache memoryCache,
			SecurityContext securityContext, Defer<ISystemController> systemController)
		{
			_connectWisePolicy = connectWisePolicy;
			_taskManager = taskManager;
			_organizationController = organizationController;
			_connectWiseDbConnector = connectWiseDbConnector;
			_userController = userController;
			_dataProvider = dataProvider;
			_packageController = packageController;
			_dbContextFactory = dbContextFactory;
			_httpClientFactory = httpClientFactory;
			_smileBackController = smileBackController;
			_memoryCache = memoryCache;
			_securityContext = securityContext;
			_systemController = systemController;
		}


		public int AddConnectWiseIncident(ConnectWiseIncident connectWiseIncident)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "ADD_INCIDENT"))
			{
				_taskManager.WriteParameter("OrgId", connectWiseIncident.ItemId);
				_taskManager.WriteParameter("MicrosoftDefenderIncidentId", connectWiseIncident.MicrosoftDefenderIncidentId);
				try
				{
					// The incoming model is mapped to an entity so that EF Core can insert it.
					var entity = connectWiseIncident.ToConnectWiseIncidentEntity();

					using (var context = _dbContextFactory.Create())
					{
						context.Add(entity);
						context.SaveChanges();

						// Read after SaveChanges, so a key generated by the store is the value
						// returned.
						return entity.Id;
					}
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					// A bare throw keeps the original stack trace after the error has been written
					// to the task log.
					throw;
				}
			}
		}

		public void UpdateConnectWiseIncident(ConnectWiseIncident connectWiseIncident)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "UPDATE_INCIDENT"))
			{
				_taskManager.WriteParameter("OrgId", connectWiseIncident.ItemId);
				_taskManager.WriteParameter("Id", connectWiseIncident.Id);
				try
				{
					// No existing row is loaded first. Update attaches the mapped entity and marks
					// it modified by its key, so the model must carry the Id of an existing
					// record.
					var entity = connectWiseIncident.ToConnectWiseIncidentEntity();

					using (var context = _dbContextFactory.Create())
					{
						context.Update(entity);
						context.SaveChanges();
					}
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		public IEnumerable<ConnectWiseIncident> GetConnectWiseIncidents(int itemId, bool? isTicketClosed)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "GET_INCIDENTS"))
			{
				_taskManager.WriteParameter("OrgId", itemId);
				// A null filter is logged as an empty string rather than "True" or "False".
				_taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
				try
				{
					using (var context = _dbContextFactory.Create())
					{
						// A null isTicketClosed disables the status filter. For example, null
						// returns all incidents for the item, while false returns only those with
						// open tickets. ToList runs the query before the context is disposed.
						return context.ConnectWiseIncident
							.Where(o => o.ItemId == itemId && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
							.Select(item => item.ToConnectWiseIncident())
							.ToList();
					}
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Unlike the other methods here it starts no task and logs no parameters; it only records
		/// and rethrows errors.
		/// </summary>
		public bool ConnectWiseIncidentExists(int itemId, long incidentId)
		{
			try
			{
				using (var context = _dbContextFactory.Create())
				{
					// Matches on both the organization and the Defender incident id, so the same
					// incident under another organization doesn't count.
					return context.ConnectWiseIncident.Any(o => o.ItemId == itemId && o.MicrosoftDefenderIncidentId == incidentId);
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}

		public int AddConnectWiseSecurityRecommendation(ConnectWiseSecurityRecommendation connectWiseSecurityRecommendation)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "ADD_SECURITY_RECOMMENDATION"))
			{
				_taskManager.WriteParameter("OrgId", connectWiseSecurityRecommendation.ItemId);
				_taskManager.WriteParameter("WindowsDefenderRecommendationId", connectWiseSecurityRecommendation.WindowsDefenderRecommendationId);
				try
				{
					// Persistence is delegated to the data provider; this layer adds only task
					// logging and error handling.
					return _dataProvider.AddConnectWiseSecurityRecommendation(connectWiseSecurityRecommendation);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		public List<ConnectWiseSecurityRecommendation> GetConnectWiseSecurityRecommendations(int itemId, List<string> windowsDefenderRecommendationIds)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "GET_SECURITY_RECOMMENDATIONS"))
			{
				_taskManager.WriteParameter("OrgId", itemId);
				// The id list is logged comma-joined, and a null list is logged as an empty
				// string.
				_taskManager.WriteParameter("WindowsDefenderRecommendationIds", windowsDefenderRecommendationIds != null ? string.Join(",", windowsDefenderRecommendationIds.ToArray()) : string.Empty);
				try
				{
					return _dataProvider.GetConnectWiseSecurityRecommendations(itemId, windowsDefenderRecommendationIds);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Mark Company Site as inactive (if there are no active related users)
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="locationName">ConnectWise company site name</param>
		/// <returns>0 - success | non-zero - see return error codes</returns>
		public int SyncConnectWiseCompanySiteWithDeleteLocation(int itemId, string locationName)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "SYNC_COMPANY_SITE_WITH_DELETE_LOCATION"))
			{
				_taskManager.WriteParameter("OrgId", itemId);
				_taskManager.WriteParameter("LocationName", locationName);

				// Every skip path returns this value, 0, which the doc comment defines as success.
				var result = 0;

				try
				{
					var organization = _organizationController.Value.GetOrganization(itemId);

					var owner = _packageController.Value.GetPackageOwner(organization.PackageId);

					// Organizations whose package owner has no ConnectWise company id are skipped
					// before any settings or API work.
					if (string.IsNullOrWhiteSpace(owner.ConnectWiseCompanyId))
					{
						return result;
					}

					var settings = _connectWisePolicy.Value.GetSettings();
					var azureSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);
					var serviceLevel = _organizationController.Value.GetOrganizationServiceLevelByOrgId(organization.Id);
					// Contact sync can be turned off per organization through its Azure security
					// settings and service level; when it is off, nothing is changed.
					if (ConnectWiseSettingsHelper.IsConnectWiseSyncContactsDisabled(azureSecuritySettings, serviceLevel))
					{
						return result;
					}

					if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
					{
						return result;
					}

					// A new client is built from the verified settings for this call rather than
					// reusing a shared one.
					var apiClient = new ConnectWiseApiClient(settings.ApiUrl, settings.CompanyId, settings.PublicKey, settings.PrivateKey, settings.ClientId, _userController);

					var cwCompany = apiClient.GetCompany(owner.ConnectWiseCompanyId);
					if (cwCompany == null)
					{
						_taskManager.WriteWarning("Cannot find related ConnectWise company by identifier: '" + owner.ConnectWiseCompanyId + "'.");

						return result;
					}

					// get related site (by name)
					var cwSite = apiClient.GetCompanySiteByName(cwCompany.Id, locationName);

					// check we really need to do something
					if (cwSite == null || cwSite.Inactive)
					{
						return result;
					}

					// get all related contacts
					var cwContacts = apiClient.GetCompanyContactsBySite(cwCompany.Identifier, cwSite.Id);
					// One active contact is enough to keep the site active.
					var activeCwContact = cwContacts.FirstOrDefault(x => x.Inactive == false);

					// check if site has related active contacts
					if (activeCwContact != null)
					{
						// The only non-zero result in this method, returned when active contacts
						// still use the site.
						return -3308;
					}

					// try to mark this site as deleted
					try
					{
						// A failure to deactivate is logged only as a warning, and the method
						// still returns 0.
						apiClient.UpdateCompanySiteInactiveFlag(cwCompany.Id, cwSite.Id, true);
					}
					catch (Exception ex)
					{
						_taskManager.WriteWarning($"Failed to deactivate company site '{cwSite.Name}' (ID: {cwSite.Id}). Error: {ex.Message}");
					}
				}
				catch (Exception ex)
				{
					// Errors outside the inner deactivation attempt, such as organization, owner
					// or API lookups, are logged and rethrown.
					_taskManager.WriteError(ex);
					throw;
				}

				return result;
			}
		}

		/// <summary>
		/// Mark Company Contact as inactive
		/// </summary>
		/// <param name="itemId">Organization identifier</param>
		/// <param name="accountId">Account identifier</param>
		public void SyncConnectWiseContactWithDeletedUser(int itemId, int accountId)
		{
			using (_taskManager.StartTask("CONNECT_WISE", "SYNC_CONTACT_WITH_DELETED_USER"))
			{
				_taskManager.WriteParameter("OrgId", itemId);
				_taskManager.WriteParameter("AccountId", accountId);

				try
				{
					// get account
					var account = _organizationController.Value.GetAccount(itemId, accountId, false);
					
					// Without a primary email address there is nothing to match the user to, so
					// the method returns quietly.
					if (account == null || string.IsNullOrWhiteSpace(account.PrimaryEmailAddress))
					{
						return;
					}

					var organization = _organizationController.Value.GetOrganization(itemId);

					var owner = _packageController.Value.GetPackageOwner(organization.PackageId);

					if (string.IsNullOrWhiteSpace(owner.ConnectWiseCompanyId))
					{
						return;
					}

					var settings = _connectWisePolicy.Value.GetSettings();
					var azureSecuritySettings = _organizationController.Value.GetOrganizationAzureSecuritySettings(organization.Id);
					var serviceLevel = _organizationController.Value.GetOrganizationServiceLevelByOrgId(organization.Id);
					if (ConnectWiseSettingsHelper.IsConnectWiseSyncContactsDisabled(azureSecuritySettings, serviceLevel))
					{
						return;
					}

					var supportServiceLevels = _organizationController.Value.GetSupportServiceLevels();
					var packageContext = _packageController.Value.GetPackageContext(organization.PackageId, false);
					var userServiceLevel = _organizationController.Value.GetUserServiceLevel(account, supportServiceLevels, packageContext);
					// Compared with == true so that a null user service level doesn't count as
					// disabled. This user-level check runs after the organization-level check.
					if (userServiceLevel?.ConnectWiseContactsSyncDisabled == true)
					{
						return;
					}

					// Settings are verified only after all opt-out checks, so opted-out
					// organizations never need a valid configuration.
					if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(settings))
					{
						return;
					}

					var apiClient = new ConnectWiseApiClient(settings.ApiUrl, settings.CompanyId, settings.PublicKey, settings.PrivateKey, settings.ClientId, _userController);

					var cwCompany = apiClient.GetCompany(owner.ConnectWiseCompanyId);
					if (cwCompany == null)
					{
						_taskManager.WriteWarning("Cannot find related ConnectWise company by identifier: '" + owner.ConnectWiseCompanyId + "'.");

						return;
					}

					// The resolved settings, client, company and account are passed on so that the
					// shared routine does the actual contact update.
					UpdateConnectWiseContactForDeletedUserInternal(settings, apiClient, cwCompany, account);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}
	}
}
