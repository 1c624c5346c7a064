/*
 * Reads Office 365 user roles and builds per-organization license statistics. Most methods look up
 * the organization by item id, resolve the MOS service for its package through GetMosServiceId,
 * and call that service with the organization's O365 settings. Most of the work runs inside a task
 * that is started on _taskManager and completed in a finally block. The sync methods reuse the
 * role getters and store what they return through _dataProvider. License statistics join the
 * assigned licenses with MOS subscriptions and with offer quotas from GetO365OffersQuotas, then
 * mark groups of rows that share a name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Package;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Code.ExchangeServer;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.Core.Common.Providers.HostedSolution.ExchangeHostedEdition;


namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
	{
		public O365UserRoles GetUserO365Roles(int itemId, int accountId)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_USER_O365_ROLES");

			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null) throw new NullReferenceException("Organization not found");

				var account = _organizationController.Value.GetAccount(itemId, accountId, true);
				var org0365 = _organizationController.Value.GetOrganizationO365Settings(itemId);

				// The null-conditional returns Unsupported without calling the service when the
				// settings record is missing or has no tenant id.
				return org0365?.TenantId == null
					? O365UserRoles.Unsupported
					: GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).GetO365UserRoles(org0365, account.UserPrincipalName, account.AzureObjectId);
			}
			catch (Exception ex)
			{
				// WriteError's return value is rethrown, so the caller still gets the failure
				// after it is logged, and finally still completes the task.
				throw _taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		/// <summary>
		/// On success no task is recorded. A task is opened only inside the catch to log the error,
		/// which then returns a default BoolResult. A missing organization returns IsSuccess false
		/// without any logging.
		/// </summary>
		public BoolResult CheckAdminCredentials(int itemId)
		{
			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null) 
                    return new BoolResult { IsSuccess = false };

				// Unlike the other methods, this uses the settings with the password decrypted,
				// which the credential check is given.
				var org0365 = _microsoftOnlineServiceUtils.Value.GetO365SettingsWithDecryptedPassword(itemId);
				// Holding LockObject means only one credential check through this lock runs at a
				// time.
				lock (LockObject)
				{
					return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).CheckAdminCredentials(org0365);
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CHECK_ADMIN_CREDENTIALS");
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				return new BoolResult();
			}
		}

		public List<Tuple<int, O365UserRoles>> GetUsersO365Roles(int itemId, int[] accountIds)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_USERS_O365_ROLES");

			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null) throw new NullReferenceException("Organization not found");

				var org0365 = _organizationController.Value.GetOrganizationO365Settings(itemId);
				var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

				var accounts = new List<ExchangeAccount>();
				// Accounts are fetched one at a time in the order of accountIds, so a duplicate id
				// is fetched and sent twice. An empty array sends an empty list.
				foreach (var id in accountIds)
				{
					var account = _exchangeServerController.Value.GetAccount(itemId, id);
					accounts.Add(account);
				}


				var usersRoles = mos.GetO365UsersRoles(org0365, accounts.ToArray());

				// Each pair holds an account id and a role as returned by the service.
				return usersRoles.Select(r => new Tuple<int, O365UserRoles>(r.AccountId, r.AzureRole)).ToList();
			}
			catch (Exception ex)
			{
				throw _taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}

		public O365UserRolesResult SyncUserO365Roles(int itemId, int accountId)
		{
			var result = _taskManager.Value.StartResultTask<O365UserRolesResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_O365_ROLES");

			try
			{
				// GetUserO365Roles opens its own task and rethrows on failure. That exception
				// lands in the catch below and becomes an error on result, so it is not thrown to
				// the caller.
				var roles = GetUserO365Roles(itemId, accountId);

				// Whatever role comes back is stored, including Unsupported.
				_dataProvider.Value.SetO365UserRoles(accountId, itemId, roles);
				result.Value = roles;
            }
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_O365_ROLES", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				// A failed result is passed to CompleteResultTask so its errors are recorded with
				// the task.
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}

		public void SyncUsersO365Roles(int itemId, int[] accountIds)
		{
			var result = _taskManager.Value.StartResultTask<O365UserRolesResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USERS_O365_ROLES");

			try
			{
				// A failure while fetching or storing stops the loop. Roles stored before the
				// failure stay stored, and the errors on result are not returned to the caller.
				var users = GetUsersO365Roles(itemId, accountIds);

				foreach (var user in users)
				{
					_dataProvider.Value.SetO365UserRoles(user.Item1, itemId, user.Item2);
				}
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USERS_O365_ROLES", ex);
				_taskManager.Value.WriteError(ex, string.Format("itemId {0}", itemId), "");
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
		}

		public List<QuotaValueInfo> GetO365OffersQuotas(PackageContext cntx, int orgItemId)
		{
			// Keeps quotas whose name contains "Mos.O." and whose allocated value is above zero or
			// exactly -1. Zero and other negative values are dropped.
			var result = Array.FindAll(cntx.QuotasArray, x => x.QuotaName.Contains("Mos.O.")).Where(x => x.QuotaAllocatedValue > 0 || x.QuotaAllocatedValue == -1).ToList();

			// Licenses are counted per item and offer, with the offer id cut at its first ':'. For
			// example, two licenses with offer "abc:1" on the same item give OfferId "abc" and
			// LicensesCount 2.
			var offers = GetOrganizationO365Licenses(orgItemId).GroupBy(l => new { l.ItemId, l.OfferId })
				.Select(g => new { g.Key.ItemId, OfferId = g.Key.OfferId.Split(':').FirstOrDefault(), LicensesCount = g.Count() }).ToList();

			foreach (var quota in result)
			{
				// The used value is reset first, so a quota with no matching offer reports 0. The
				// QuotaValueInfo objects from the package context are modified in place.
				quota.QuotaUsedValueCurrentOrganization = 0;
				// Matching is a case-insensitive suffix test, and the first match wins. For
				// example, "Mos.O.abc" matches offer "abc", and if two items share that offer only
				// the first group's count is used.
				var offer = offers.FirstOrDefault(l => quota.QuotaName.EndsWith(l.OfferId, StringComparison.InvariantCultureIgnoreCase));

				if (offer != null) quota.QuotaUsedValueCurrentOrganization = offer.LicensesCount;
			}

			return result;
		}

		public QuotaValueInfo GetOfferQuota(int itemId, string offerId)
		{
			// Statistics are loaded with this flag combination and then searched by the overload
			// below.
			var stats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, false, true, false);
			return GetOfferQuota(stats, offerId);
		}

		public QuotaValueInfo GetOfferQuota(OrganizationStatisticsSelectively stats, string offerId)
		{
			// Needs an exact, case-insensitive name of "Mos.O." plus the offer id, and returns
			// null when nothing matches.
			return stats.O365Offers.FirstOrDefault(x => x.QuotaName.Equals("Mos.O." + offerId, StringComparison.InvariantCultureIgnoreCase));
		}

		public O365LicenseStatistics GetO365LicenseStatistics(int itemId, bool withLog = true)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_LICENSE_STATISTICS");

			var res = new O365LicenseStatistics();

			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				if (org == null) throw new NullReferenceException("Organization not found");

				var mosServiceId = GetMosServiceId(org.PackageId);
				var o365 = _organizationController.Value.GetOrganizationO365Settings(itemId);
				var mos = GetMicrosoftOnlineServices(mosServiceId);
				var mosSettings = _serverController.Value.GetServiceSettings(mosServiceId);
				// The Guid constructor throws if the partner id is not a valid GUID. The catch
				// logs and rethrows that error.
				var partnerId = new Guid(_microsoftOnlineServiceUtils.Value.GetPartnerId(org.PackageId));
				var offers = GetO365OffersQuotas(_packageController.Value.GetPackageContext(org.PackageId), org.Id);
				var o365Offers = GetO365Offers();

				var allLicenses = mos.GetAllAssignedLicenses(o365);

				// A null license list returns empty statistics after a warning, and finally still
				// completes the task.
				if (allLicenses == null)
				{
					_taskManager.Value.WriteWarning("Licenses is null..");
					return res;
				}

				if (withLog)
				{
					_taskManager.Value.Write("GetAllAssignedLicenses");

					foreach (var l in allLicenses)
					{
						_taskManager.Value.Write(string.Format("AccountName: {0}\r\nAccountObjectId: {1}\r\nAccountSkuId: {2}\r\nActiveUnits: {3}\r\nConsumedUnits: {4}\r\n LockedOutUnits: {5}\r\nSkuId: {6}\r\nSkuPartNumber: {7}\r\nSubscriptionIds: {8}\r\nSuspendedUnits: {9}\r\nTargetClass: {10}\r\nWarningUnits: {11}\r\n",
							l.AccountName, l.AccountObjectId,
							l.AccountSkuId, l.ActiveUnits, l.ConsumedUnits,
							l.LockedOutUnits, l.SkuId, l.SkuPartNumber,
							string.Join(", ", l.Subscriptions.Select(s => s.OcpSubscriptionId)),
							l.SuspendedUnits, l.TargetClass, l.WarningUnits));
					}

					_taskManager.Value.Write("GetAllAssignedSubscriptions");

					foreach (
						var s in allLicenses.SelectMany(l => l.Subscriptions))
					{
						_taskManager.Value.Write(string.Format(
							"ObjectId: {0}\r\n Status: {1}\r\n TotalLicenses: {2}\r\n DateCreated: {3}\r\n IsTrial: {4}\r\n SkuId: {5}\r\n SkuPartNumber: {6}\r\n OcpSubscriptionId: {7}",
							s.ObjectId, s.Status, s.TotalLicenses, s.DateCreated,
							s.IsTrial, s.SkuId, s.SkuPartNumber, s.OcpSubscriptionId));
					}
				}

				var subscriptions = mos.GetMosSubscriptions(o365);

				if (subscriptions == null)
				{
					_taskManager.Value.WriteWarning("Subscriptions is null..");
					return res;
				}

				if (withLog)
				{
					_taskManager.Value.Write("GetMosSubscriptions");

					foreach (var s in subscriptions)
					{
						_taskManager.Value.Write(string.Format("EndDate: {0}\r\nOfferUri: {1}\r\nOrderId: {2}\r\nQuantity: {3}\r\nState: {4}\r\n nPayer: {5}\r\nStartDate: {6}\r\n", s.EndDate, s.OfferUri,
							s.OrderId, s.Quantity, s.State, s.Payer, s.StartDate
						));
					}

					_taskManager.Value.Write("Main");
				}

				foreach (var license in allLicenses)
				{
					// These are the license's own subscriptions whose OCP subscription id matches
					// no MOS subscription id.
					var msolSubs =
						license.Subscriptions.Where(s => subscriptions.All(ps => ps.Id != s.OcpSubscriptionId))
						.ToArray();
					
					var msolSubscriptions = ConvertToStatisticsItems(msolSubs, license);

					// These are the MOS subscriptions that this license refers to through an OCP
					// subscription id.
					var mosSubs =
						subscriptions.Where(
							s => license.Subscriptions.Any(ls => ls.OcpSubscriptionId == s.Id))
							.ToArray();



					var mosSubscriptions = ConvertToStatisticsItems(mosSubs, license, partnerId, offers, o365Offers);

					if (mosSubscriptions.Any())
						res.Items.AddRange(mosSubscriptions);

					// The unmatched rows take the name and quota of the first MOS row, so they
					// sort and group beside it. If the license has no MOS rows, they keep their
					// own names.
					if (msolSubscriptions.Any() && mosSubscriptions.Any())
					{
						foreach (var s in msolSubscriptions)
						{
							s.Name = mosSubscriptions.First().Name;
							s.NameChain = s.Name;
							s.Quota = mosSubscriptions.First().Quota;
						}
					}

					if (msolSubscriptions.Any())
						res.Items.AddRange(msolSubscriptions);
				}

				// Sorting is on the name and status joined as one string, so rows with the same
				// name end up next to each other.
				res.Items = res.Items.OrderBy(i => i.Name + i.Status).ToList();

				// setup grouping
				foreach (var name in res.Items.Select(i => i.Name).Distinct())
				{
					// Only the first row with each name gets RowSpan, set to the number of rows
					// with that name. For example, three rows named "X" give the first one RowSpan
					// 3, and the other two keep their default.
					res.Items.First(i => i.Name == name).RowSpan = res.Items.Count(i => i.Name == name);
				}

				// Add-on offers are attached after the rows are sorted and RowSpan is set.
				AddChildAddonOffersToSubscriptions(itemId, res);

				return res;
			}
			catch (Exception ex)
			{
				throw _taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}
	}
}
