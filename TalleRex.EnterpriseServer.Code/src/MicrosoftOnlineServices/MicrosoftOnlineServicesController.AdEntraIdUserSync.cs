/*
 * Synchronizes user data both ways between a hosted organization's local AD and database and Entra
 * ID (Azure AD). In the AD -> AAD path, each user's Entra object is found by its stored object id.
 * On a 404 it falls back to the UPN and saves the new id, then reconciles the UPN and hands
 * attribute updates to UpdateAadUserAttributes. The AAD -> AD path matches local accounts by UPN
 * and then by object id, writes Entra UPN changes to local AD and the database, and calls
 * UpdateAdUserAttributes. The public entry points run as named tasks and gather per-user outcomes
 * into a ResultObject. The exception classifiers decide which failures are skipped, reworded or
 * reported.
 */
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using AzureAD = TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using OrganizationUserWhenChanged = TalleRex.Providers.HostedSolution.OrganizationUserWhenChanged;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
	{
		/// <summary>
		/// Updates Azure AD–sourced user attributes and pushes them to Exchange Online.
		/// </summary>
		private bool SyncUsersFromAdToEntraId(int itemId, ServiceProviderItem org, MicrosoftOnlineServicesProxy mos,
			OrganizationO365Settings settings, IEnumerable<OrganizationUserWhenChanged> adUsersForSync,
			ResultObject result, bool isTestMode)
		{
			// Only the per-user catch sets this, so true means at least one user failed. The loop
			// still finishes the remaining users.
			bool hasError = false;

			_taskManager.Write("AD -> AAD syncing for '" + org.Name + "'");

			// Fetches the Entra counterparts of the whole batch in one call before the loop. The
			// same array is handed to UpdateAadUserAttributes for every user instead of being
			// fetched per user.
			OrganizationUser[] aadUsers = mos.GetADUsersFromAADUsers(settings,
				adUsersForSync.Select(u => new OrganizationUser(u)).ToArray());

			foreach (OrganizationUserWhenChanged user in adUsersForSync)
			{
				// Called once per user before any work on it, so interruption is checked between
				// users rather than inside one user's update.
				_taskManager.InterruptionPoint();
				// The try scopes a single user. Anything not handled inside reaches the catch
				// below, which marks hasError and moves on to the next user.
				try
				{
					// When no object id is stored, it is copied from the local account found by
					// UPN. If that account has none either, the user keeps no id, skips the Entra
					// lookup and UPN check, but still gets the attribute update.
					if (string.IsNullOrEmpty(user.AzureObjectId))
					{
						// Backfill: look up by UPN which may now be the real domain UPN
						OrganizationUser acc = _organizationController.Value
							.GetAccountByAccountName(itemId, user.UserPrincipalName);
						if (acc != null)
						{
							// This sets the id on the enumerated user object itself, so the later
							// steps of this iteration, including UpdateAadUserAttributes, see it.
							user.AzureObjectId = acc.AzureObjectId;
						}
					}

					// Resolve AAD user by GUID, falling back to UPN when the GUID is not found.
					AzureAD.User aadUser = null;
					if (!string.IsNullOrEmpty(user.AzureObjectId))
					{
						try
						{
							// Only failures that Is404Exception recognizes are caught here. Any
							// other error goes to the outer catch and counts as a failed user.
							aadUser = mos.GetAADUser(settings, user.AzureObjectId);
						}
						catch (Exception ex) when (Is404Exception(ex))
						{
							// GUID stale (e.g. after an Entra remigration) — refresh via UPN.
							_taskManager.WriteWarning(
								$"AzureObjectId '{user.AzureObjectId}' not found in Entra ID for " +
								$"'{user.UserPrincipalName}'. Attempting fallback lookup by UPN.");
							try
							{
								// Any exception from this second lookup, not just a 404, skips the
								// user with a warning and without setting hasError.
								aadUser = mos.GetAADUser(settings, user.UserPrincipalName);
							}
							catch (Exception)
							{
								_taskManager.WriteWarning(
									"User '" + user.UserPrincipalName + "' not found in Entra ID by UPN either. Skipping.");
								continue;
							}
							if (aadUser != null)
							{
								// The id returned by the UPN lookup replaces the stale one. It is
								// written to the database only outside test mode, but the
								// in-memory user gets it in both modes so the rest of this
								// iteration uses it.
								string newObjectId = aadUser.Id;
								_taskManager.Write(
									$"Found '{user.UserPrincipalName}' by UPN with new AzureObjectId '{newObjectId}' " +
									$"(was '{user.AzureObjectId}'). Updating database.");
								OrganizationUser acc = _organizationController.Value
									.GetAccountByAccountName(itemId, user.UserPrincipalName);
								if (acc != null && !isTestMode)
								{
									_dataProvider.UpdateExchangeAccountAzureObjectId(acc.AccountId, newObjectId);
								}
								user.AzureObjectId = newObjectId;
							}
							else
							{
								_taskManager.WriteWarning(
									"User '" + user.UserPrincipalName + "' returned null from Entra ID UPN lookup. Skipping.");
								continue;
							}
						}
					}

					if (aadUser != null && !string.Equals(user.UserPrincipalName, aadUser.UserPrincipalName,
						StringComparison.InvariantCultureIgnoreCase))
					{
						string infoMessage = $"AD -> AAD: UPN for '{aadUser.UserPrincipalName}' " +
											 $"changed to '{user.UserPrincipalName}'";
						result.InfoMessages.Add(infoMessage);
						_taskManager.WriteWarning(
							$"UPN mismatch: AD user '{user.UserPrincipalName}' has different UPN " +
							$"in Entra ID '{aadUser.UserPrincipalName}' (AzureObjectId '{user.AzureObjectId}')");

						if (!isTestMode)
						{
						// The record carries the current Entra UPN and the object id, and the
						// lower-cased AD UPN is passed as the new value. In this direction AD is
						// the source of the UPN.
						var updatedUser = new OrganizationUser
						{
							UserPrincipalName = aadUser.UserPrincipalName,
							AzureObjectId = user.AzureObjectId
						};
						ResultObject res = SetO365UserPrincipalName(itemId, updatedUser, user.UserPrincipalName.ToLower());
						// A failed UPN update is logged and reported but not thrown. hasError
						// stays false and the attribute update below still runs.
						if (!res.IsSuccess)
						{
							_taskManager.WriteError("AD -> AAD: Failed to update UPN in Entra ID for '" +
								user.UserPrincipalName + "': " + string.Join("; ", res.ErrorCodes));
							result.InfoMessages.Add("AD -> AAD: Failed to update UPN in Entra ID for '" + user.UserPrincipalName + "'");
						}
						else
						{
							_taskManager.Write("AD -> AAD: Updated Entra ID UPN for account '" + user.UserPrincipalName + "'");
						}
						}
					}

					// ── Update AAD user attributes ──
					List<string> updateResult = UpdateAadUserAttributes(user, mos, settings, aadUsers, itemId, isTestMode).ToList();
					// Messages go both into the caller's result and into the task log, one write
					// per message.
					result.InfoMessages.AddRange(updateResult);
					foreach (string message in updateResult)
					{
						_taskManager.Write(message);
					}
				}
				catch (Exception e)
				{
					hasError = true;
					var message = "Error when sync AD -> AAD '" + user.UserPrincipalName + "'";
					ProcessException(result, e, message);
				}
			}

			return hasError;
		}

		/// <summary>
		/// Logs the full exception, then adds one summary line to result.InfoMessages and leaves
		/// IsSuccess unchanged. The line holds the business error messages joined by "; " when they
		/// can be reached, and otherwise a pointer to the audit log.
		/// </summary>
		private void ProcessException(ResultObject result, Exception e, string message)
		{
			_taskManager.WriteError(e, message);
			var businessException = e as BusinessErrorException;
			if (businessException != null)
			{
				var businessErrors = string.Join("; ", businessException.Errors.Select(br => br.Message));
				string infoMessage = message + ". " + businessErrors;
				result.InfoMessages.Add(infoMessage);
			}
			else if (e is AggregateException
				&& e.InnerException is BusinessErrorException inner)
			{
				var businessErrors = string.Join("; ", inner.Errors.Select(br => br.Message));
				string infoMessage = message + ". " + businessErrors;
				result.InfoMessages.Add(infoMessage);
			}
			else
			{
				result.InfoMessages.Add(message + ". Look on Audit log for details");
			}
		}

		/// <summary>
		/// Checks whether an exception represents a Microsoft Graph 404 (resource not found).
		/// </summary>
		private static bool Is404Exception(Exception ex)
		{
			// Check BusinessErrorException with errors containing the 404 code
			if (ex is BusinessErrorException businessEx)
			{
				// Matches on the error code, so a BusinessErrorException with this code counts as
				// a 404 whatever its message text.
				if (businessEx.Errors.Any(e => e.Code == GraphResourceNotFoundCode))
					return true;
			}

			// Check AggregateException wrapping
			if (ex is AggregateException aggEx)
			{
				// Unlike ProcessException, this checks every inner exception of the aggregate, not
				// only the first.
				if (aggEx.InnerExceptions.OfType<BusinessErrorException>().Any(be2 =>
					be2.Errors.Any(e => e.Code == GraphResourceNotFoundCode)))
					return true;
			}

			// Check message text as fallback
			Exception current = ex;
			// Walks the whole InnerException chain and matches "StatusCode=NotFound(404)" in any
			// message without regard to case, e.g. a wrapper whose inner exception carries that
			// text.
			while (current != null)
			{
				if (current.Message.Contains("StatusCode=NotFound(404)", StringComparison.OrdinalIgnoreCase))
					return true;
				current = current.InnerException;
			}

			return false;
		}

		/// <summary>
		/// Checks whether an exception reports an invalid usage location.
		/// </summary>
		private static bool IsInvalidUsageLocationException(Exception ex)
		{
			// Check BusinessErrorException with errors containing "usageLocation"
			if (ex is BusinessErrorException businessEx)
			{
				// Matches "usageLocation" anywhere in an error message, case-insensitively, rather
				// than matching an error code.
				if (businessEx.Errors.Any(e => e.Message.Contains("usageLocation", StringComparison.OrdinalIgnoreCase)))
					return true;
			}

			// Only the direct inner exceptions of a top-level AggregateException are examined.
			// Unlike Is404Exception, there is no walk down the message chain.
			if (ex is AggregateException aggEx)
			{
				return aggEx.InnerExceptions.OfType<BusinessErrorException>().Any(be2 =>
					be2.Errors.Any(e => e.Message.Contains("usageLocation", StringComparison.OrdinalIgnoreCase)));
			}

			return false;
		}

		/// <summary>
		/// Checks whether an exception indicates that the attribute cannot be changed in the remote
		/// directory because the object is mastered on-premises by Directory Sync.
		/// </summary>
		private static bool IsOnPremisesMasteredException(Exception ex)
		{
			// Walk the exception chain looking for the specific Graph error message
			for (Exception current = ex; current != null; current = current.InnerException)
			{
				// Each level of the InnerException chain is tested by message. At an
				// AggregateException level its direct inner exceptions are tested too, but their
				// own inner chains are not.
				if (current.Message.Contains("on-premises mastered Directory Sync", StringComparison.OrdinalIgnoreCase))
					return true;

				// Also check the inner exceptions of an AggregateException
				var aggInner = current as AggregateException;
				if (aggInner != null)
				{
					if (aggInner.InnerExceptions.Any(inner =>
						inner.Message.Contains("on-premises mastered Directory Sync", StringComparison.OrdinalIgnoreCase)))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Updates local organization user attributes with Azure AD synchronized value.
		/// </summary>
		/// <param name="itemId">The item ID.</param>
		private void SyncUsersFromEntraIdToAd(int itemId, ServiceProviderItem org, IEnumerable<AzureAD.User> aadUsersForSync,
			ResultObject result, bool isTestMode)
		{
			_taskManager.Write("AAD -> AD syncing for '" + org.Name + "'");

			// Returns nothing. Failures only add messages through ProcessException, and one user's
			// error does not stop the loop.
			foreach (var aadUser in aadUsersForSync)
			{
				_taskManager.InterruptionPoint();
				// The primary match uses the Entra UPN against the local account name.
				ExchangeAccount adUser = _exchangeServerController.Value.GetAccountByAccountName(aadUser.UserPrincipalName);
				// Fallback: if UPN lookup failed, retry by AzureObjectId.
				// After Entra ID domain migrations the AAD UPN can change
				// while the ExchangeAccounts row still holds the original local UPN.
				if (adUser == null && !string.IsNullOrEmpty(aadUser.Id))
				{
					adUser = _exchangeServerController.Value.GetAccountByAzureObjectId(aadUser.Id);
					if (adUser != null)
					{
						_taskManager.WriteWarning(
							$"UPN mismatch: AAD user '{aadUser.UserPrincipalName}' matched to local account " +
							$"'{adUser.UserPrincipalName}' via AzureObjectId '{aadUser.Id}'");
						result.InfoMessages.Add(
							$"UPN mismatch: AAD user '{aadUser.UserPrincipalName}' matched to local account " +
							$"'{adUser.UserPrincipalName}' via AzureObjectId '{aadUser.Id}'");
					}
				}
				// Unmatched Entra users and accounts of type DeletedUser are skipped without any
				// message.
				if (adUser != null && adUser.AccountType != ExchangeAccountType.DeletedUser)
				{
					try
					{
						// In this direction Entra is the source. Both local AD and the
						// ExchangeAccounts row receive the lower-cased Entra UPN.
						if (!string.Equals(adUser.UserPrincipalName, aadUser.UserPrincipalName,
							StringComparison.InvariantCultureIgnoreCase))
						{
							string infoMessage = $"AAD -> AD: UPN for '{adUser.UserPrincipalName}'/'{adUser.AccountName}' " +
												 $"changed to '{aadUser.UserPrincipalName}'";
							result.InfoMessages.Add(infoMessage);
							_taskManager.Write(infoMessage);
							if (!isTestMode)
							{
								var org1 = (Organization)org;
								// AD is updated before the database. If the AD call throws, the
								// database keeps the old UPN and the error goes to
								// ProcessException for this user.
								_organizationController.Value.GetOrganizationProxy(org1.ServiceId)
									.SetUserPrincipalName(org1.OrganizationId, adUser.AccountName,
										aadUser.UserPrincipalName.ToLower());
								_dataProvider.UpdateExchangeAccountUserPrincipalName(adUser.AccountId,
									aadUser.UserPrincipalName.ToLower());

								_taskManager.Write($"AAD -> AD: Updated local AD and database UPN for account {adUser.AccountId}");
							}
						}

						// ── Update AD user attributes ──
						ResultObject updateResult = UpdateAdUserAttributes(itemId, aadUser, adUser, isTestMode);
						// Only InfoMessages are copied from the attribute update. Its error codes
						// are not carried into result here.
						result.InfoMessages.AddRange(updateResult.InfoMessages);
						foreach (string message in updateResult.InfoMessages)
						{
							_taskManager.Write(message);
						}
					}
					catch (Exception e)
					{
						var message = "Error when sync AAD -> AD '" + aadUser.UserPrincipalName + "'";
						ProcessException(result, e, message);
					}
				}
			}
		}

		public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
		{
			ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId);
			// Accounts not flagged as O365 are a silent no-op. Otherwise both the UPN and the
			// object id are passed to the service.
			if (account.IsO365Account)
			{
				_microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId)
					.SetO365UserEnabling(settings, account.UserPrincipalName, account.AzureObjectId, enabled);
			}
		}

		public void SetO365UserEnabling(int itemId, string userPrincipalName, string azureObjectId, bool enabled)
		{
			_microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId)
				.SetO365UserEnabling(settings, userPrincipalName, azureObjectId, enabled);
		}

		/// <summary>
		/// Pushes database-held extra attributes to Entra for O365 users, and accountId 0 means
		/// every user. Federated domains, no MOS service and no tenant id all end early with a
		/// successful result. Per-user failures become info messages only; AddError is used only
		/// for organization or setup failures.
		/// </summary>
		public ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId = 0)
		{
			var result = new ResultObject() { IsSuccess = true };
			using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_AAD_USERS_ADDITIONAL_ATTRIBUTES"))
			{
				try
				{
					Organization org = _organizationController.Value.GetOrganization(itemId);
					if (org == null)
					{
						result.IsSuccess = false;
						result.AddError("", new NullReferenceException("Organization not found"));
						return result;
					}

					OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
					// Federated organizations are skipped entirely and still report success.
					if (settings.FederatedDomain)
						return result;
					int serviceId = GetMosServiceId(org.PackageId);
					if (serviceId == 0 || !settings.TenantId.HasValue)
						return result;

					MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(serviceId, itemId);

					// Users flagged O365WrongAccount are dropped. With accountId 42, at most the
					// user whose AccountId is 42 remains; with 0, all remain.
					List<OrganizationUser> o365Users = _organizationController.Value.GetOrganizationO365Users(itemId)
						.Where(u => !u.O365WrongAccount)
						.Where(u => accountId == 0 || u.AccountId == accountId)
						.ToList();
					if (!o365Users.Any())
						return result;

					// Use a single DbContext for the entire batch instead of creating one per user.
					using (var db = _dbContextFactory.Create())
					{
						foreach (var user in o365Users)
						{
							try
							{
								// Users for which IsO365AccountWithOnPremiseSyncDisabled returns
								// false are skipped without a message.
								if (!IsO365AccountWithOnPremiseSyncDisabled(itemId, user.AccountId))
									continue;

								SynchronizeAadUserAdditionalAttributes(user, mos, settings, db, result);
							}
							catch (Exception ex) when (IsOnPremisesMasteredException(ex))
							{
								// The field is not writable in remote directory because mastered on-premises.
								// This is expected for synced users — log at Info level and continue.
								string field = ex is InvalidOperationException ioe ? ioe.Message : "additional attributes";
								string infoMessage = $"Skipped '{user.UserPrincipalName}'" +
								                     $" - Sync Skipped: {field} field is not available in remote AD as a field to sync.";
								result.InfoMessages.Add(infoMessage);
								_taskManager.Write(infoMessage);
							}
							catch (Exception ex)
							{
								string message = "Error for fixing additional user attributes for '" + user.UserPrincipalName + "'";
								ProcessException(result, ex, message);
							}
						}

						// Returning inside the using disposes the shared context after all users
						// are processed.
						return result;
					}
				}
				catch (Exception ex)
				{
					result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AAD_USERS_ADDITIONAL_ATTRIBUTES", ex);
					_taskManager.WriteError(ex);
				}

				return result;
			}
		}

		/// <summary>
		/// Pulls Entra attributes into local AD for one account. Unlike the batch method, it does
		/// not skip federated domains, and it exits quietly when the account or its object id is
		/// missing.
		/// </summary>
		public ResultObject SynchronizeAdUserAttributesFromAad(int itemId, int accountId)
		{
			var result = new ResultObject() { IsSuccess = true };
			using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNCHRONIZE_AD_USER_ATTRIBUTES_FROM_AAD"))
			{
				try
				{
					Organization org = _organizationController.Value.GetOrganization(itemId);
					if (org == null)
					{
						result.IsSuccess = false;
						result.AddError("", new NullReferenceException("Organization not found"));
						return result;
					}

					OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

					int serviceId = GetMosServiceId(org.PackageId);
					if (serviceId == 0 || settings == null || !settings.TenantId.HasValue)
						return result;

					ExchangeAccount adUser = _exchangeServerController.Value.GetAccount(itemId, accountId);
					if (adUser == null || string.IsNullOrEmpty(adUser.AzureObjectId))
						return result;

					// Reached only with a stored object id, so the lookup below never falls back
					// to the UPN.
					MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(serviceId, itemId);

					AzureAD.User aadUser = TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, 3000,
						() => mos.GetAADUser(settings, adUser.AzureObjectId));

					if (aadUser == null)
					{
						return result;
					}

					// Test mode is always off here, so the attribute update performs its writes.
					ResultObject syncResult = UpdateAdUserAttributes(itemId, aadUser, adUser, false);
					// Error codes from the update are copied, but IsSuccess is not changed by
					// them.
					result.ErrorCodes.AddRange(syncResult.ErrorCodes);
					result.InfoMessages.AddRange(syncResult.InfoMessages);
					foreach (string message in syncResult.InfoMessages)
					{
						_taskManager.Write(message);
					}

					return result;
				}
				catch (Exception ex)
				{
					result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AD_USER_ATTRIBUTES_FROM_AAD", ex);
					_taskManager.WriteError(ex);
				}

				return result;
			}
		}

		private void SynchronizeAadUserAdditionalAttributes(OrganizationUser user, MicrosoftOnlineServicesProxy mos,
			OrganizationO365Settings settings, EnterpriseServerContext db, ResultObject result)
		{
			// The object id is preferred and the UPN is the fallback. The same identifier is used
			// for the read here and for any later write.
			string userIdentifier = user.AzureObjectId.IsNullOrEmpty() ? user.UserPrincipalName : user.AzureObjectId;

			AzureAD.User aadUser = mos.GetAADUser(settings, userIdentifier);

			// The already fetched aadUser is passed on, so the hire-date comparison needs no
			// second Entra read.
			SynchronizeUserHireDate(user, mos, settings, db, result, aadUser, userIdentifier);
		}

		/// <summary>
		/// Determines whether a property holds a date later than DateTime.MinValue.
		/// </summary>
		private static bool HasRealDateValue(OrganizationUserProperty property)
		{
			// DateTime.MinValue is treated as "no date set", so such a property is never pushed.
			return property.DateValue.Value > DateTime.MinValue;
		}

		/// <summary>
		/// Synchronizes the employee hire date from the local database to Azure AD.
		/// </summary>
		private void SynchronizeUserHireDate(OrganizationUser user, MicrosoftOnlineServicesProxy mos,
			OrganizationO365Settings settings, EnterpriseServerContext db, ResultObject result,
			AzureAD.User aadUser, string userIdentifier)
		{
			// Property code 1 selects this account's hire-date row. When no row exists the mapped
			// result is null-checked below.
			var hireDateProperty = EsMapper.ToOrganizationUserProperty(
				db.OrganizationUserProperties.FirstOrDefault(
					p => p.AccountId == user.AccountId && p.Property == 1));

			if (hireDateProperty != null)
			{
				// The system controller is set before HasRealDateValue and the comparison below
				// read DateValue.
				hireDateProperty.SetSystemController(_systemController);
			}

			if (hireDateProperty == null || !HasRealDateValue(hireDateProperty))
			{
				return;
			}

			// Only update Azure AD if the dates differ (compare dates only, ignore time)
			if (aadUser.HireDate == null || (hireDateProperty.DateValue.Value).Date != aadUser.HireDate.Value.Date)
			{
				try
				{
					// Only the calendar date is compared. A database value of 09:00 on a given day
					// against midnight of the same day in Entra writes nothing; a null Entra value
					// always writes.
					mos.SetAADUserDateProperty(settings, userIdentifier, "employeeHireDate", hireDateProperty.DateValue.Value);
				}
				catch (Exception ex) when (IsOnPremisesMasteredException(ex))
				{
					// HireDate field won't sync in this remote directory
					throw new InvalidOperationException("HireDate", ex);
				}

				// The message is recorded only after the write succeeded. An on-premises-mastered
				// failure leaves through the rethrow above instead.
				string infoMessage = $"{user.UserPrincipalName}, DB -> AAD HireDate = '{hireDateProperty.DateValue.Value:d}'";
				result.InfoMessages.Add(infoMessage);
				_taskManager.Write(infoMessage);
			}
		}

		/// <summary>
		/// Synchronizes the birth date from the local database to Azure AD.
		/// </summary>
		private void SynchronizeUserBirthDate(OrganizationUser user, MicrosoftOnlineServicesProxy mos,
			OrganizationO365Settings settings, EnterpriseServerContext db, ResultObject result,
			AzureAD.User aadUser, string userIdentifier)
		{
			// The filters are tried in order. An on-premises-mastered error is rethrown as
			// InvalidOperationException("BirthDate"), and a message containing "unauthorized
			// operation" (case-sensitive) is only logged as a warning. Any other error propagates
			// to the caller.
			try
			{
				var birthDateProperty = EsMapper.ToOrganizationUserProperty(
					db.OrganizationUserProperties.FirstOrDefault(
						p => p.AccountId == user.AccountId && p.Property == 2));

				if (birthDateProperty != null)
				{
					birthDateProperty.SetSystemController(_systemController);
				}

				if (birthDateProperty == null || !HasRealDateValue(birthDateProperty))
				{
					return;
				}

				// Only update Azure AD if the dates differ (compare dates only, ignore time)
				if (aadUser.BirthDate == null || (birthDateProperty.DateValue.Value).Date != aadUser.BirthDate.Value.Date)
				{
					// The write uses the Entra "birthday" property name and the same identifier as
					// the read.
					mos.SetAADUserDateProperty(settings, userIdentifier, "birthday", birthDateProperty.DateValue.Value);

					string infoMessage = $"{user.UserPrincipalName}, DB -> AAD BirthDate = '{birthDateProperty.DateValue.Value:d}'";
					result.InfoMessages.Add(infoMessage);
					_taskManager.Write(infoMessage);
				}
			}
			catch (Exception ex) when (IsOnPremisesMasteredException(ex))
			{
				// BirthDate field won't sync in this remote directory
				throw new InvalidOperationException("BirthDate", ex);
			}
			catch (Exception ex) when (ex.Message.Contains("unauthorized operation"))
			{
				// Setting the birth date may be rejected by the remote directory; log and continue.
				_taskManager.WriteWarning(
					"Error SynchronizeUserBirthDate '" + user.UserPrincipalName + "'. " + ex.Message);
			}
		}
	}
}
