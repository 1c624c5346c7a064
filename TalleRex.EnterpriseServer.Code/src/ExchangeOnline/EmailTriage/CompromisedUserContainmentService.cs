/*
 * Carries out three containment actions on one account of an organization: disabling it, revoking
 * its sign-in sessions and resetting its password. Each action first resolves the account with
 * FindAccount. It then hands a snapshot from BeforeState to the guarded action context and calls
 * the organization controller. Finally it stores the same summary on the context and in the
 * returned result. FindAccount throws before any snapshot is taken, so a rejected request changes
 * nothing.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
	/// <summary>
	/// Contains a compromised user through the organization controller: disables the account,
	/// revokes its sign-in sessions and resets its password, capturing the account state before each step.
	/// </summary>
	public sealed class CompromisedUserContainmentService : ICompromisedUserContainmentService
	{
		/// <summary>
		/// Sent as the reason on every disable call made by DisableAccount.
		/// </summary>
		public const string DisabledReason = "Compromised User - SOC containment (approved)";

		private readonly Defer<IOrganizationController> _organizationController;

		public CompromisedUserContainmentService(Defer<IOrganizationController> organizationController)
		{
			_organizationController = organizationController;
		}

		public async Task<GuardedActionResult> DisableAccount(int orgItemId, string userPrincipalName, int? ticketId, IGuardedActionContext context)
		{
			OrganizationUser account = FindAccount(orgItemId, userPrincipalName);

			// The snapshot is taken before the controller call, so it records the account as it
			// was before the change.
			context.CaptureBeforeState(BeforeState(account));

			// A null ticketId is sent as an empty string.
			await _organizationController.Value.DisableOrganizationUserAccountExt(orgItemId, account.AccountId, new DisableUserOptions
			{
				DisableUser = true,
				DisabledReason = DisabledReason,
				DisabledTicketNumber = ticketId?.ToString() ?? string.Empty,
			}, true);

			// account was read before the disable call, so Disabled reports the earlier state, and
			// a second run on the same account adds the already-disabled note.
			string summary = "Disabled the account " + account.UserPrincipalName +
				(account.Disabled ? " (it was already disabled)" : string.Empty) + ".";

			context.SetResult(summary);

			return GuardedActionResult.Done(summary);
		}

		public GuardedActionResult RevokeSessions(int orgItemId, string userPrincipalName, IGuardedActionContext context)
		{
			OrganizationUser account = FindAccount(orgItemId, userPrincipalName);

			context.CaptureBeforeState(BeforeState(account));

			_organizationController.Value.RevokeSignInSessions(orgItemId, account.AccountId);

			string summary = "Revoked every sign-in and MFA session of " + account.UserPrincipalName + ".";

			context.SetResult(summary);

			return GuardedActionResult.Done(summary);
		}

		public GuardedActionResult ResetPassword(int orgItemId, string userPrincipalName, IGuardedActionContext context)
		{
			OrganizationUser account = FindAccount(orgItemId, userPrincipalName);

			context.CaptureBeforeState(BeforeState(account));

			_organizationController.Value.RenewPasswordForUser(account.AccountId, orgItemId);

			string summary = "Reset the password of " + account.UserPrincipalName + " to a new random password.";

			context.SetResult(summary);

			return GuardedActionResult.Done(summary);
		}

		private OrganizationUser FindAccount(int orgItemId, string userPrincipalName)
		{
			// A null name becomes empty and surrounding spaces are dropped, so the lookups and the
			// error messages use the trimmed value.
			string upn = userPrincipalName?.Trim() ?? string.Empty;
			if (!EmailTriageRules.IsValidAddress(upn))
			{
				throw new ArgumentException("The userPrincipalName must be the user principal name of the account, such as user@example.com.", nameof(userPrincipalName));
			}

			IOrganizationController controller = _organizationController.Value;
			// The name is tried first as a user principal name, and as an email address only when
			// that finds nothing.
			OrganizationUser account = controller.GetAccountByUserPrincipalName(upn) ?? controller.GetAccountByEmail(upn);

			// An account that belongs to another organization item is reported as not found, so
			// one organization cannot act on another's accounts.
			if (account == null || account.ItemId != orgItemId)
			{
				throw new InvalidOperationException("No account " + upn + " was found in this organization.");
			}

			if (!account.IsO365Account)
			{
				throw new InvalidOperationException("The account " + upn + " is not a Microsoft 365 account; it is not contained from here.");
			}

			return account;
		}

		/// <summary>
		/// Only the id, the name and the disabled and locked flags go into the snapshot.
		/// </summary>
		private static object BeforeState(OrganizationUser account)
		{
			return new
			{
				accountId = account.AccountId,
				userPrincipalName = account.UserPrincipalName,
				disabled = account.Disabled,
				locked = account.Locked,
			};
		}
	}
}
