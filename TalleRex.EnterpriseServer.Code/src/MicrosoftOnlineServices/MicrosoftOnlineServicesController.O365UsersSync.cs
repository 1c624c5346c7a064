/*
 * Reconciles the locally recorded Office 365 users of an organization with its tenant, pushes
 * attribute and photo changes to the tenant, and lists tenant users that have no local match yet.
 * SynchronizeO365Users asks the provider to sync. It then flags the local users the tenant no
 * longer returns and deletes their local license rows. The seats freed per offer go to
 * ReclaimOrphanedSubscriptionSeats, which shrinks or suspends each subscription under a lock. The
 * import methods fetch all tenant users, drop those already matched locally and guest UPNs, and
 * can attach external mailbox addresses through AddAlternateEmailAddresses. The sync and update
 * methods run inside a task-manager task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
	public ResultObject SynchronizeO365Users(int itemId, bool deleteUnmatchedUsers)
	{
		// The result starts as successful, so every early exit below that does not set IsSuccess
		// reports success.
		var result = new ResultObject { IsSuccess = true };

		using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_O365_USERS"))
		{
			try
			{
				var organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				var syncedUsers = _organizationController.Value.GetOrganizationO365Users(itemId);
				var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				var mosServiceId = GetMosServiceId(organization.PackageId);
				// A zero service id or missing settings means there is nothing to sync, and the
				// initial success result is returned unchanged.
				if (mosServiceId == 0 || settings == null)
				{
					return result;
				}

				// Without a tenant id the whole sync is skipped, and the method still reports
				// success.
				if (settings.TenantId != null)
				{
					var mos = GetMicrosoftOnlineServices(mosServiceId, itemId);

					// Read-only app permissions turn off both immutable-id syncing and deletion of
					// unmatched users, whatever the stored setting or the caller's flag says. The
					// settings object itself is changed before it goes to the provider.
					settings.SyncImmutableId = !settings.AppPermissionsReadOnly && settings.SyncImmutableId;
					var syncDeleteNonMatchedUsers = !settings.AppPermissionsReadOnly && deleteUnmatchedUsers;
					var syncInfo = mos.SynchronizeO365Users(settings, syncedUsers.ToArray(), syncDeleteNonMatchedUsers);
					// The provider's result replaces the local one, so its errors and info
					// messages become this method's output, and messages added below are appended
					// to it.
					result = syncInfo.Result;
					if (!result.IsSuccess)
					{
						return result;
					}

					var usersToDelete = syncedUsers
																			.Where(su => syncInfo.UsersList.All(au => !au.AzureObjectId.Equals(su.AzureObjectId, StringComparison.InvariantCultureIgnoreCase)) &&
																									 syncInfo.UsersList.All(au => !au.UserPrincipalName.Equals(su.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)))
																			.ToList();

					// Every synced user's flag is reset to false first, so after the loop below
					// only the missing users end up true.
					foreach (var user in syncedUsers)
					{
						_dataProvider.UpdateExchangeAccountO365Status(user.AccountId, false);
					}

					if (usersToDelete.Count != 0)
					{
						// Licenses are loaded once, and only when at least one user is missing.
						var licenses = GetOrganizationO365Licenses(itemId).ToList();

						// Counts license rows per offer id, with keys compared ignoring case. For
						// example, two missing users who each hold offer "A" give A → 2.
						var orphanedSeatsByOffer = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

						foreach (var user in usersToDelete)
						{
							// Checks for cancellation between users. The catch below rethrows
							// OperationCanceledException instead of recording it as an error.
							_taskManager.InterruptionPoint();

							_dataProvider.UpdateExchangeAccountO365Status(user.AccountId, true);
							result.InfoMessages.Add($"'{user.UserPrincipalName}' is missed in ADD and marked in Active Users List");

							// With full-quota subscriptions no seats are counted, so the reclaim
							// call gets an empty dictionary and returns at once.
							if (!settings.FullQuotaSubscription)
							{
								var userLicenses = licenses.Where(l => l.AccountId == user.AccountId).ToList();
								foreach (var license in userLicenses.Where(l => !string.IsNullOrEmpty(l.OfferId)))
								{
									// TryGetValue leaves count at 0 for an offer not yet seen, so
									// the first license stores 1.
									orphanedSeatsByOffer.TryGetValue(license.OfferId, out var count);
									orphanedSeatsByOffer[license.OfferId] = count + 1;
								}

								if (userLicenses.Any())
								{
									result.InfoMessages.Add($"'{user.UserPrincipalName}' local licenses info deleted");
								}
							}

							// Local license rows are removed for every missing user, even under
							// full-quota subscriptions where they were not counted.
							_dataProvider.RemoveAllO365UserLicenses(user.AccountId);
						}

						ReclaimOrphanedSubscriptionSeats(mos, settings, itemId, orphanedSeatsByOffer, result);
					}

					// Runs after every successful provider sync, whether or not any user was
					// missing.
					RestoreUserIdentities(itemId, syncedUsers, syncInfo.UsersList);
				}

				return result;
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Other exceptions are added as an error and the result is returned, not thrown.
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_USERS", ex);
				_taskManager.WriteError(ex);
			}

			return result;
		}
	}

	/// <summary>
	/// For each offer, lowers the subscription quantity by the orphaned seat count. A failure on
	/// one offer does not stop the others.
	/// </summary>
	private void ReclaimOrphanedSubscriptionSeats(Core.Server.Client.MicrosoftOnlineServicesProxy mos,
		Providers.Base.HostedSolution.OrganizationO365Settings settings, int itemId,
		Dictionary<string, int> seatsToReclaimByOffer, ResultObject result)
	{
		if (seatsToReclaimByOffer == null || seatsToReclaimByOffer.Count == 0)
		{
			return;
		}

		foreach (var offer in seatsToReclaimByOffer)
		{
			_taskManager.InterruptionPoint();

			try
			{
				// The statistics read and the quantity write both happen inside a lock keyed by
				// organization and offer, so the new quantity is computed from figures read under
				// that lock.
				_subscriptionQuantityService.ReadModifyWriteWithSubscriptionLock(itemId, offer.Key,
					() =>
					{
						// Fresh statistics are read for each offer and matched on OfferIdsChain,
						// ignoring case. An offer with no matching subscription is skipped.
						var subscription = _office365LicensesController.Value
							.GetO365LicenseStatistics(itemId, false, false)
							.Items
							.FirstOrDefault(s => s.OfferIdsChain.Equals(offer.Key, StringComparison.OrdinalIgnoreCase));

						if (subscription == null)
						{
							return;
						}

						// Only unassigned seats can be reclaimed. Example: TotalPartner 10,
						// Assigned 7, 5 orphaned gives min(5, 3) = 3 reclaimed and a new quantity
						// of 7.
						var safeMaxSeatsToReclaim = subscription.TotalPartner - subscription.Assigned;
						var seatsToReclaim = Math.Min(offer.Value, safeMaxSeatsToReclaim);
						if (seatsToReclaim <= 0)
						{
							return;
						}

						var desiredQuantity = subscription.TotalPartner - seatsToReclaim;
						// Example: TotalPartner 2, Assigned 0, 2 orphaned gives 2 reclaimed and a
						// desired quantity of 0. That takes the else branch, which sets quantity 1
						// with Suspend instead of zero.
						if (desiredQuantity > 0)
						{
							_subscriptionQuantityService.SetQuantity(mos, settings, itemId, offer.Key,
								subscription.Id, desiredQuantity,
								Providers.Base.MicrosoftOnlineServices.SubscriptionStateAction.None,
								subscription.Quota.QuotaAllocatedValue);
							result.InfoMessages.Add(
								$"'{subscription.Name}' subscription qty decreased to {desiredQuantity} " +
								$"({seatsToReclaim} seat(s) reclaimed from users missing in Azure)");
						}
						else
						{
							_subscriptionQuantityService.SetQuantity(mos, settings, itemId, offer.Key,
								subscription.Id, 1, Providers.Base.MicrosoftOnlineServices.SubscriptionStateAction.Suspend,
								subscription.Quota.QuotaAllocatedValue);
							result.InfoMessages.Add($"'{subscription.Name}' subscription suspended");
						}
					});
			}
			catch (Exception ex)
			{
				// The error is logged and reported as an info message only. The result's success
				// flag is left as it was, and the loop moves on to the next offer.
				var message = $"Offer '{offer.Key}': subscription quantity could not be reduced " +
					$"({offer.Value} orphaned seat(s) pending): {ex.Message}";
				_taskManager.WriteError(ex, message);
				result.InfoMessages.Add(message);
			}
		}
	}

	public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
	{
		_dataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
	}

	public ResultObject UpdateO365UserAttributes(Providers.Base.HostedSolution.OrganizationUser orgUser, int itemId, int accountId, string managerAccountName)
	{
		ArgumentNullException.ThrowIfNull(orgUser, nameof(orgUser));

		var result = new ResultObject { IsSuccess = true };

		using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_O365_USER_ATTRIBUTES"))
		{
			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				// The manager is looked up only when a name is given. Otherwise null UPN and
				// object id are passed to the attribute sync.
				var manager = string.IsNullOrEmpty(managerAccountName) ? null : _exchangeServerController.Value.GetAccountByAccountNameWoId(managerAccountName);
				var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
				result.IsSuccess = true;

				// Accounts that are not O365 accounts return success without contacting the
				// service.
				if (!account.IsO365Account)
				{
					return result;
				}

				var orgGenUserSettings = _organizationController.Value.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);

				var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
				// Organizations with a federated domain are left untouched and get success back.
				if (settings.FederatedDomain)
				{
					return result;
				}

				mos.SyncUserAttributesFromOrgUser(orgUser, orgGenUserSettings, account.UserPrincipalName, account.AzureObjectId, manager?.UserPrincipalName, manager?.AzureObjectId, settings, settings.SyncImmutableId);

				// The password-expiry call's result replaces the success result. The attribute
				// sync above returns nothing that is checked here.
				result = mos.SetO365UserPasswordNeverExpireUsingObjectId(account.UserPrincipalName, account.AzureObjectId, settings, orgUser.PasswordNeverExpires);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_O365_USER_ATTRIBUTES", ex);
				// Unlike the sync method, this logs the error and throws what WriteError returns,
				// so the result holding the error is never returned.
				throw _taskManager.WriteError(ex);
			}

			return result;
		}
	}

	public ResultObject UpdateUserThumbnailPhoto(int itemId, int accountId, byte[] photo)
	{
		var result = new ResultObject { IsSuccess = true };

		using (_taskManager.StartTask(MicrosoftOnlineServices, "UPDATE_USER_THUMBNAILPHOTO"))
		{
			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
				result.IsSuccess = true;
				if (!account.IsO365Account)
				{
					return result;
				}

				var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				// The photo is sent using both the account's Azure object id and its UPN.
				GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).UpdateUserThumbnailPhoto(o365Settings, account.AzureObjectId, account.UserPrincipalName, photo);
				result.IsSuccess = true;
			}
			catch (Providers.Base.Common.BusinessErrorException)
			{
				// Business errors reach the caller unchanged. Every other exception becomes a
				// failed result.
				throw;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_USER_THUMBNAILPHOTO", ex);
				result.IsSuccess = false;
				_taskManager.WriteError(ex);
			}

			return result;
		}
	}

	/// <summary>
	/// Returns null for a missing organization, a missing or non-O365 account, or any exception.
	/// Callers cannot tell these cases apart.
	/// </summary>
	public byte[] GetUserThumbnailPhoto(int itemId, int accountId)
	{
		try
		{
			var org = _organizationController.Value.GetOrganization(itemId);
			if (org == null)
			{
				return null;
			}

			var account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
			if (account == null || !account.IsO365Account)
			{
				return null;
			}

			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
			return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetUserThumbnailPhoto(o365Settings, account.AzureObjectId,
				account.UserPrincipalName);
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
			return null;
		}
	}

	/// <summary>
	/// Array form of the import list, without alternate email addresses.
	/// </summary>
	public Providers.Base.HostedSolution.ExchangeAccount[] GetO365UsersForImportSimplify(int itemId)
	{
		return GetO365UsersForImport(itemId).ToArray();

	}

	public List<Providers.Base.HostedSolution.ExchangeAccount> GetO365UsersForImport(int itemId)
	{
		return GetO365UsersForImport(itemId, false);
	}

	/// <summary>
	/// Filters tenant users the same way as the import list, then maps Azure object id to the
	/// external-address text. Users without external addresses or without an object id are left
	/// out.
	/// </summary>
	public Dictionary<string, string> GetAlternateEmailsForAllUsers(int itemId)
	{
		var org = _organizationController.Value.GetOrganization(itemId);
		if (org == null)
		{
			throw new global::System.Management.Automation.ItemNotFoundException("Organization not found");
		}

		var syncedUsers = _organizationController.Value.GetOrganizationUsers(itemId);
		var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
		var domains = _organizationController.Value.GetOrganizationDomains(itemId);
		var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

		var o365Users = mos.GetAllO365Users(settings).ToList();
		// Drops tenant users that match any local user, and guest accounts whose UPN contains
		// #EXT# in any letter case.
		o365Users = o365Users
			.Where(u => syncedUsers.TrueForAll(su => !IsLocalAndRemoteUsersEqual(su, u)))
			.Where(u => !u.UserPrincipalName.ToUpperInvariant().Contains("#EXT#", StringComparison.InvariantCulture))
			.ToList();

		AddAlternateEmailAddresses(itemId, o365Users, domains);

		return o365Users
			.Where(u => !string.IsNullOrEmpty(u.AlternateEmailAddress) && u.AzureObjectId != null)
			.ToDictionary(u => u.AzureObjectId, u => u.AlternateEmailAddress);
	}

	/// <summary>
	/// withAlternateEmailAddress decides whether external mailbox addresses are attached before the
	/// list is returned.
	/// </summary>
	private List<Providers.Base.HostedSolution.ExchangeAccount> GetO365UsersForImport(int itemId, bool withAlternateEmailAddress)
	{
		var org = _organizationController.Value.GetOrganization(itemId);
		if (org == null)
		{
			throw new global::System.Management.Automation.ItemNotFoundException("Organization not found");
		}

		var syncedUsers = _organizationController.Value.GetOrganizationUsers(itemId);
		var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
		var packageId = org.PackageId;
		var serviceId = GetMosServiceId(packageId);
		var mos = GetMicrosoftOnlineServices(serviceId, itemId);

		var o365Users = mos.GetAllO365Users(settings).ToList();

		o365Users = o365Users.Where(o365User =>
				syncedUsers.TrueForAll(organizationUser => !IsLocalAndRemoteUsersEqual(organizationUser, o365User)))
			.Where(x => !x.UserPrincipalName.ToUpperInvariant().Contains("#EXT#", StringComparison.InvariantCulture))
			.ToList();

		var organizationDomains = _organizationController.Value.GetOrganizationDomains(itemId);

		if (!withAlternateEmailAddress)
		{
			return o365Users;
		}

		AddAlternateEmailAddresses(itemId, o365Users, organizationDomains);

		return o365Users;
	}

	private void AddAlternateEmailAddresses(int itemId, IEnumerable<Providers.Base.HostedSolution.ExchangeAccount> o365Users, List<Providers.Base.HostedSolution.OrganizationDomainName> organizationDomains)
	{
		// A list is copied into an array, so the sequence is not enumerated more than once.
		var users = o365Users as Providers.Base.HostedSolution.ExchangeAccount[] ?? o365Users.ToArray();
		// One batched lookup fetches the mailbox addresses of all users. They are matched back per
		// user by Identity against the Azure object id.
		var emails = _exchangeOnlineController.Value.GetMailboxesEmailAddress(itemId,
				users.Select(u => u.AzureObjectId).ToArray());

		foreach (var o365User in users)
		{
			_taskManager.InterruptionPoint();

			// A failure for one user is swallowed. That user keeps its previous
			// AlternateEmailAddress and the loop continues.
			try
			{
				var userEmails = emails
					.Where(u => u.Identity.EqualsCI(o365User.AzureObjectId))
					.ToArray()
					.Where(address =>
					{
						// The domain is the text after the last '@'. Addresses in any organization
						// domain are dropped, leaving only external ones.
						var splitAddress = address.EmailAddress.Split('@');
						var domain = splitAddress[^1];
						return organizationDomains.TrueForAll(d => !d.DomainName.Equals(domain, StringComparison.InvariantCultureIgnoreCase));
					})
					.ToList();

				if (userEmails.Any())
				{
					o365User.AlternateEmailAddress = "External emails: " +
						userEmails.Aggregate("", (s, address) => s + address.EmailAddress.Replace("smtp:", "", StringComparison.InvariantCultureIgnoreCase) + "; ")
							.Trim()
							.TrimEnd(';');
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}
	}

	/// <summary>
	/// Returns an empty list when no tenant is stored. A non-blank tenantId must parse as a GUID
	/// equal to the stored tenant, or the list is empty too. A blank tenantId means the stored
	/// tenant is used.
	/// </summary>
	public List<string> GetO365Users(int itemId, string tenantId)
	{
		var org = _organizationController.Value.GetOrganization(itemId);
		if (org == null)
		{
			throw new global::System.Management.Automation.ItemNotFoundException("Organization not found");
		}

		var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
		var syncTenantId = settings?.TenantId;

		if (syncTenantId == null)
		{
			return new List<string>();
		}

		if (!string.IsNullOrWhiteSpace(tenantId))
		{
			if (!Guid.TryParse(tenantId, out var tenantIdGuid) || tenantIdGuid != syncTenantId.Value)
			{
				return new List<string>();
			}
		}

		// The stored tenant GUID is passed in hyphenated "D" form.
		return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).GetAllTenantUsers(syncTenantId.Value.ToString("D")).ToList();
	}
}
