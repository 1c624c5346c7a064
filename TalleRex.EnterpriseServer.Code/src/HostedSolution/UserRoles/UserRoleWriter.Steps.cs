using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	// The two steps ApplyAsync and GrantAsync call: one set of requirements run as a unit, and a license grant.
	internal sealed partial class UserRoleWriter
	{
		// Runs one step for a set of requirements: on success each requirement is listed as applied (a step's own line
		// replaces the descriptions), on failure each is listed as failed with the reason, as the permission check does,
		// and the rest of the account's changes still run. An empty set runs nothing; a task cancellation propagates.
		private async Task RunAsync(ComplianceContext context, int accountId, UserRoleApplyResult result,
			IReadOnlyCollection<Requirement> requirements, bool revoke, Func<Task<string>> step)
		{
			if (requirements.Count == 0) return;
			try
			{
				string line = await step();
				foreach (Requirement requirement in requirements)
				{
					string applied = line ?? ChangeDescription(context, requirement, revoke);
					result.Applied.Add(applied);
					_taskManager.Write($"User Roles: account {accountId}: {applied}");
					if (line != null) break;
				}
			}
			catch (Exception ex) when (!UserRolesShared.IsTaskCancel(ex, context.CancellationToken))
			{
				foreach (Requirement requirement in requirements)
				{
					string line = ChangeDescription(context, requirement, revoke) + " (" + UserRolesShared.FailureText(ex) + ")";
					result.Failed.Add(line);
					_taskManager.WriteWarning(ex, $"User Roles: account {accountId}: failed - {line}");
				}
			}
		}

		// Assigns the role's offer (Expected holds the role's full offer id, Target its base) through the Office 365
		// licenses controller, which checks the quota and orders a seat where the subscription is not full-quota; the
		// applied line names the offer the controller resolved.
		private Task<string> GrantLicenseAsync(ComplianceContext context, UserState state, Requirement requirement)
		{
			var license = new O365UserLicense
			{
				ItemId = context.ItemId,
				AccountId = state.Account.AccountId,
				OfferId = string.IsNullOrEmpty(requirement.Expected) ? requirement.Target : requirement.Expected
			};
			UserRolesShared.ThrowIfError(_office365LicensesController.Value.AddO365LicenseToUser(license));
			// the user's licenses are read again by the next check of this account
			state.LicenseOffers = null;
			string line = AddDescription(context, requirement);
			return Task.FromResult(string.IsNullOrEmpty(license.Name) || line.Contains(license.Name, StringComparison.OrdinalIgnoreCase)
				? line : line + " (" + license.Name + ")");
		}
	}
}
