/*
 * Works out per-user security compliance facts from Microsoft online services data. It reports the
 * Entra ID tier implied by a user's Office 365 license resource groups, for one user or for a
 * whole organization, and maps the user's MFA state into the compliance enum. Both controllers are
 * deferred and resolved through Value only when a method runs. Lookup failures are logged as
 * warnings through the task manager and come back as null, or as a partial dictionary in the batch
 * case, instead of as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.Azure
{
	public class SecurityComplianceService : ISecurityComplianceService
	{
		private readonly ITaskManager _taskManager;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

		public SecurityComplianceService(ITaskManager taskManager,
			Defer<IOrganizationController> organizationController,
			Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
		{
			_taskManager = taskManager;
			_organizationController = organizationController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
		}

		public SecurityComplianceUserEntraAdLevel? GetUserEntraAdLevel(int orgId, int accountId)
		{
			try
			{
				// Gathers resource group names from every license the user holds. A license with
				// null ResourceGroups adds nothing, and Distinct drops a group that appears in
				// several licenses.
				var resourceGroups = _microsoftOnlineServicesController.Value.GetUserO365Licenses(orgId, accountId, false, false)
					.SelectMany(license => license.ResourceGroups ?? Enumerable.Empty<O365ResourceGroup>())
					.Select(x => x.Name)
					.Distinct()
					.ToList();

				// P2 is tested before P1 so a user holding both gets the higher tier. The match
				// ignores case against the enum member name, so ["MicrosoftEntraIDP1",
				// "microsoftentraidp2"] yields EntraIDP2.
				if (resourceGroups.Any(name => name.EqualsCI(O365ResourceGroups.MicrosoftEntraIDP2.ToString())))
					return SecurityComplianceUserEntraAdLevel.EntraIDP2;

				if (resourceGroups.Any(name => name.EqualsCI(O365ResourceGroups.MicrosoftEntraIDP1.ToString())))
					return SecurityComplianceUserEntraAdLevel.EntraIDP1;

				// A user with no licenses or no matching group falls through to the free tier.
				return SecurityComplianceUserEntraAdLevel.EntraIDFree;
			}
			catch (Exception ex)
			{
				// Returning null lets callers tell a failed lookup apart from a real free-tier
				// result.
				_taskManager.WriteWarning($"Warning on retrieve user Entra AD level for user id: {accountId}. Details: {ex}");
				return null;
			}
		}

		public Dictionary<int, SecurityComplianceUserEntraAdLevel> GetAllUserEntraAdLevels(int orgId)
		{
			var result = new Dictionary<int, SecurityComplianceUserEntraAdLevel>();

			try
			{
				// Passes 0 as the account id and then groups the returned licenses by AccountId,
				// so one call covers the organization instead of one call per user.
				var licenses = _microsoftOnlineServicesController.Value.GetUserO365Licenses(orgId, 0, false, false);

				foreach (var group in licenses.GroupBy(l => l.AccountId))
				{
					var resourceGroups = group
						.SelectMany(l => l.ResourceGroups ?? Enumerable.Empty<O365ResourceGroup>())
						.Select(x => x.Name)
						.Distinct()
						.ToList();

					// Uses the same P2-before-P1 order as the single-user method. Each account key
					// is written once because GroupBy yields distinct AccountId values.
					if (resourceGroups.Any(name => name.EqualsCI(O365ResourceGroups.MicrosoftEntraIDP2.ToString())))
						result[group.Key] = SecurityComplianceUserEntraAdLevel.EntraIDP2;
					else if (resourceGroups.Any(name => name.EqualsCI(O365ResourceGroups.MicrosoftEntraIDP1.ToString())))
						result[group.Key] = SecurityComplianceUserEntraAdLevel.EntraIDP1;
					else
						result[group.Key] = SecurityComplianceUserEntraAdLevel.EntraIDFree;
				}
			}
			catch (Exception ex)
			{
				// Entries added before the exception stay in the result, so callers may get a
				// partial or empty dictionary. Accounts missing from the license list never get a
				// key.
				_taskManager.WriteWarning($"Warning on batch retrieve user Entra AD levels for org: {orgId}. Details: {ex}");
			}

			return result;
		}

		public SecurityComplianceUserMfaState? GetUserMfaState(int orgId, OrganizationUser user)
		{
			try
			{
				// Without an object id the service is never called; this is logged as an ordinary
				// message rather than a warning.
				if (string.IsNullOrWhiteSpace(user.AzureObjectId))
				{
					_taskManager.Write($"AzureObjectId is empty for user id: {user.AccountId}. UPN: {user.UserPrincipalName}.");

					return null;
				}

				var userMfaState = _microsoftOnlineServicesController.Value.GetUserMfaState(orgId, user.AzureObjectId, true);

				// An empty state from the service is also reported as null, the same as a missing
				// object id.
				if (!userMfaState.HasValue)
				{
					_taskManager.Write($"Empty MFA state returned for user id: {user.AccountId}. UPN: {user.UserPrincipalName}.");

					return null;
				}

				return userMfaState.Value switch
				{
					UserMfaStateEnum.Disabled => SecurityComplianceUserMfaState.Disabled,
					UserMfaStateEnum.Enabled => SecurityComplianceUserMfaState.Enabled,
					UserMfaStateEnum.Enforced => SecurityComplianceUserMfaState.Enforced,
					_ => SecurityComplianceUserMfaState.Enforced,
				};
			}
			catch (Exception ex)
			{
				_taskManager.WriteWarning($"Warning:Cannot retrieve User MFA State for user id: {user.AccountId}. AzureObjectId: '{user.AzureObjectId}'. UPN: {user.UserPrincipalName}. Details: {ex}");

				return null;
			}
		}

		public SecurityComplianceUserMfaState? GetUserMfaState(int orgId, ExchangeAccount user)
		{
			// Copies only the three fields the OrganizationUser overload reads, so both account
			// types share one lookup and its error handling.
			return GetUserMfaState(orgId, new OrganizationUser()
				{
					AccountId = user.AccountId,
					AzureObjectId = user.AzureObjectId,
					UserPrincipalName = user.UserPrincipalName
				});
		}
	}
}
