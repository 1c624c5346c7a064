/*
 * Syncs one organization's users both ways between on-premises AD and Entra ID, then records when
 * the sync ran. SyncOrganizationUsers resolves the organization, its Office 365 settings and its
 * Microsoft Online Services proxy. It gets both user lists from PrepareUsersListsForSyncing and
 * runs the Entra-to-AD pass before the AD-to-Entra pass. Outside test mode it saves the sync
 * record. Unless permissions are read-only, it then syncs additional attributes and merges their
 * error codes and messages into the same result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.ResultObjects;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
		private ResultObject SyncOrganizationUsers(int itemId, bool aadUsersPriority, bool isTestMode, ResultObject result)
		{
			var organization = _organizationController.Value.GetOrganization(itemId);
			// A missing organization is the only early exit that marks the result failed.
			if (organization == null)
			{
				result.IsSuccess = false;
				result.AddError("", new NullReferenceException("Organization not found"));
				return result;
			}

			var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
			var mosServiceId = GetMosServiceId(organization.PackageId);
			// Having no service or no tenant id is not an error: the result comes back untouched,
			// and no pass runs, not even the attribute sync below.
			if (mosServiceId == 0 || settings?.TenantId.HasValue != true)
			{
				return result;
			}

			var mos = GetMicrosoftOnlineServices(mosServiceId, itemId);

			try
			{
				using (var db = _dbContextFactory.Create())
				{
					_taskManager.Write("Begin Syncing for '" + organization.Name + "'");

					var syncResult = db.AzureUsersSyncResult.FirstOrDefault(r => r.OrganizationItemId == itemId);
					// With no stored record, DateTime.MinValue stands for never synced. It is also
					// the value kept when a failing run must not move the mark forward.
					var lastSyncTime = syncResult?.TimeOfLastSync ?? DateTime.MinValue;

					// Taken before the user lists are fetched, so a change made while they are
					// fetched or synced falls after the saved time and is picked up next time.
					var syncTime = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;

					var syncInfo = PrepareUsersListsForSyncing(itemId, aadUsersPriority, syncResult, mos, settings, out var aadUsers, out var adUsers, db);

					if (aadUsers.Any())
					{
						SyncUsersFromEntraIdToAd(itemId, organization, aadUsers, result, isTestMode);
					}

					var hasFailures = false;
					// The AD-to-Entra pass needs write access: it runs when permissions are not
					// read-only, or when they are read-only but user management is still allowed.
					if (adUsers.Any() && (!settings.AppPermissionsReadOnly || settings.AppPermissionsAllowUserManagement))
					{
						hasFailures = SyncUsersFromAdToEntraId(itemId, organization, mos, settings, adUsers, result, isTestMode);
					}
					else if (!adUsers.Any())
					{
						_taskManager.Write("AD -> AAD sync skipped: no AD users to sync");
					}
					else
					{
						_taskManager.Write("AD -> AAD sync skipped: AppPermissionsReadOnly is true");
					}

					if (!isTestMode)
					{
						if (hasFailures)
						{
							_taskManager.WriteWarning($"AD -> AAD sync had failures for '{organization.Name}'; keeping TimeOfLastSync at " + $"'{lastSyncTime:O}' so the affected user(s) are retried on the next sync.");
						}

						// Example: the last sync was 08:00 and this run started at 09:00. A clean
						// run saves 09:00, while a run with AD-to-Entra failures saves 08:00
						// again, so the same changes are seen next time. The Entra-to-AD pass
						// never sets hasFailures.
						var timeOfSync = hasFailures ? lastSyncTime : syncTime;
						SaveSyncResult(itemId, syncResult, syncInfo, db, timeOfSync);
					}
				}
			}
			catch (BusinessErrorException ex)
			{
				// Errors are recorded, not rethrown, so the attribute sync below still runs. The
				// info message names the organization and the first business error's code and
				// message, if there is one.
				_taskManager.WriteError(ex);
				result.AddError(ex.Message, ex);
				result.InfoMessages.Add($"{organization.Name}. {ex.Errors.FirstOrDefault()?.Code}/{ex.Errors.FirstOrDefault()?.Message}");
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				result.AddError(ex.Message, ex);
				result.InfoMessages.Add(organization.Name + ". " + ex.Message);
			}

			if (!settings.AppPermissionsReadOnly)
			{
				var attributesResult = SynchronizeAadUsersAdditionalAttributes(itemId, 0);
				result.ErrorCodes.AddRange(attributesResult.ErrorCodes);
				result.InfoMessages.AddRange(attributesResult.InfoMessages);
			}

			return result;
		}

		/// <summary>
		/// Looks up the Entra ID user that the AD account points to by its stored AzureObjectId.
		/// </summary>
		private static TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User GetAadUserOfAccount(MicrosoftOnlineServicesProxy mos, OrganizationO365Settings settings, ExchangeAccount adUser)
		{
			return mos.GetAADUser(settings, adUser.AzureObjectId);
		}
	}
}
