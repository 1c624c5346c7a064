/*
 * Checks Partner Center delegated admin (GDAP) relationships against a GDAP policy read from user
 * settings, and acts on what it finds. CheckDelegatedAdminRelationships is the entry point. It
 * first saves each organization's policy-match state, then fetches every relationship, closes
 * completed tickets, maps tenant ids to local organizations and walks the relationships that are
 * not terminated, expired or timed out. For each known tenant that does not deny GDAP, it handles
 * expiry and renewal, reminds customers about relationships ready to activate, and for active ones
 * either compares access assignments with the policy or creates them. Every outcome goes through
 * LogResult, which writes to the task log and adds to the shared ResultObject.
 */
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using StringExtensions = TalleRex.Base.Extensions.StringExtensions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
	/// <summary>
	/// Returns true when at least one entry in gdapPolicy.AllPolicies matches both the
	/// relationship's roles and its access assignments; an empty policy list yields false. The
	/// assignments are fetched once, before the loop, and reused for every policy. The loop keeps
	/// evaluating after a match rather than stopping.
	/// </summary>
	private bool CheckPolicyMatchForAdminRelationship(DelegatedAdminRelationship relationship, GdapPolicy gdapPolicy)
	{
		var result = false;

		var relationshipAccessAssignments = GetAccessAssignments(relationship.Id).ToArray();

		foreach (var policy in gdapPolicy.AllPolicies)
		{
			var matchForRoles = CheckPolicyMatchForRelationshipRoles(relationship, policy);
			var matchAccess = AccessAssignmentsEquals(policy.AccessAssignments.ToArray(), relationshipAccessAssignments);

			result |= matchForRoles && matchAccess;
		}

		return result;
	}

	/// <summary>
	/// Compares only the relationship-level roles (AccessDetails.UnifiedRoles) with one policy's
	/// role ids; access assignments play no part here.
	/// </summary>
	private static bool CheckPolicyMatchForRelationshipRoles(DelegatedAdminRelationship relationship, GdapPolicy gdapPolicy)
	{
		var relationshipAccessDetailsUnifiedRoles = relationship.AccessDetails.UnifiedRoles.ToArray();

		return RolesEqual(gdapPolicy.RoleDefinitionsIds, relationshipAccessDetailsUnifiedRoles);
	}

	public bool CheckPolicyMatchForAdminRelationship(DelegatedAdminRelationship relationship)
	{
		// The policy comes from the AZURE_GDAP_POLICY setting stored for user id 1, not for a
		// caller-supplied user.
		var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(1, UserSettings.AZURE_GDAP_POLICY));

		return CheckPolicyMatchForAdminRelationship(relationship, gdapPolicy);
	}

	/// <summary>
	/// Gives the same answer as the two-argument CheckPolicyMatchForAdminRelationship, but calls
	/// AccessAssignmentsEquals only for policies whose roles already match. The assignments are
	/// still fetched once, even when no policy matches by role.
	/// </summary>
	public bool CheckPolicyMatchForAdminRelationshipAccessAssignments(DelegatedAdminRelationship relationship)
	{
		var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(1, UserSettings.AZURE_GDAP_POLICY));

		var result = false;

		var relationshipAccessAssignments = GetAccessAssignments(relationship.Id).ToArray();

		foreach (var policy in gdapPolicy.AllPolicies)
		{
			if (CheckPolicyMatchForRelationshipRoles(relationship, policy))
			{
				var matchAccess = AccessAssignmentsEquals(policy.AccessAssignments.ToArray(), relationshipAccessAssignments);

				result |= matchAccess;
			}
		}

		return result;
	}

	/// <summary>
	/// The comparison ignores order: the lengths must be equal and every policy id must appear
	/// among the relationship's ids. So [A,B] matches [B,A], but not [A,B,C] or [A]. Intersect uses
	/// default string equality, so ids that differ only in case do not match.
	/// </summary>
	public static bool RolesEqual(string[] policyRoleDefinitionsIds, UnifiedRole[] accessDetailsUnifiedRoles)
	{
		ArgumentNullException.ThrowIfNull(policyRoleDefinitionsIds);

		var relationshipRolesIds = accessDetailsUnifiedRoles.Select(r => r.RoleDefinitionId).ToArray();

		return policyRoleDefinitionsIds.Length == relationshipRolesIds.Length
			   && policyRoleDefinitionsIds.Intersect(relationshipRolesIds).Count() == policyRoleDefinitionsIds.Length;
	}

	/// <summary>
	/// Only relationship assignments whose Status is "active", in any case, take part; others are
	/// ignored entirely. So a relationship with only non-active assignments equals a policy with
	/// none.
	/// </summary>
	public static bool AccessAssignmentsEquals(GdapAccessAssignment[] policyAccessAssignments, AccessAssignment[] relationshipAccessAssignments)
	{
		var relationshipActiveAccessAssignments = relationshipAccessAssignments
				.Where(r => r.Status.Equals("active", StringComparison.InvariantCultureIgnoreCase))
				.ToArray()
			;

		if (policyAccessAssignments.Length == 0 && relationshipActiveAccessAssignments.Length == 0)
		{
			return true;
		}

		// Counts must agree before any per-item check. For example, two policy groups against
		// three active assignments fail here.
		if (policyAccessAssignments.Length != relationshipActiveAccessAssignments.Length)
		{
			return false;
		}

		// Each policy assignment needs an active assignment with the same container id (compared
		// with EqualsCI) and equal roles.
		var compareWithPolicy = Array.TrueForAll(policyAccessAssignments, policyAccessAssignment =>
			Array.Exists(relationshipActiveAccessAssignments, relationshipAccessAssignment =>
				relationshipAccessAssignment.AccessContainer.AccessContainerId.EqualsCI(policyAccessAssignment.SecurityGroupId)
				&& RolesEqual(policyAccessAssignment.RoleDefinitionsIds, relationshipAccessAssignment.AccessDetails.UnifiedRoles)));

		// The reverse direction: each active assignment needs a matching policy assignment.
		var compareWithRelationship = Array.TrueForAll(relationshipActiveAccessAssignments, relationshipAccessAssignment =>
			Array.Exists(policyAccessAssignments, policyAccessAssignment =>
				relationshipAccessAssignment.AccessContainer.AccessContainerId.EqualsCI(policyAccessAssignment.SecurityGroupId)
				&& RolesEqual(policyAccessAssignment.RoleDefinitionsIds, relationshipAccessAssignment.AccessDetails.UnifiedRoles)));

		// Either direction being complete is enough for a match, since the counts already agree at
		// this point.
		return compareWithPolicy || compareWithRelationship;
	}

	/// <summary>
	/// testMode is passed on to ticket closing and creation; it also keeps ticket ids out of
	/// messages and skips ticket import. createCwTicket enables tickets for expiring relationships,
	/// and skipAfterHours goes to the ticket importer.
	/// </summary>
	public ResultObject CheckDelegatedAdminRelationships(int userId, int daysBeforeExpiration, bool testMode, bool createCwTicket, string notifyEmail, bool skipAfterHours)
	{
		// Before any relationship is examined, each O365 organization in the top task's package
		// has its policy-match state computed and saved, and the outcome is written to the task
		// log.
		_microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(_taskManager.TopTask.PackageId,
				(org, _, _, _) =>
				{
					var matchRelationshipExist = CheckPolicyMatchRelationshipExistsWithSaving(org.Id);

					_taskManager.Write($"'{org.Name}' PolicyMatchRelationshipExists: {matchRelationshipExist}");
				}
			)
			;

		var result = new ResultObject { IsSuccess = true };

		// This policy comes from userId's settings and is shared by every relationship in the run.
		var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(userId, UserSettings.AZURE_GDAP_POLICY));

		var adminRelationships = GetDelegatedAdminRelationships(false, false, false).ToList();

		// Completed tickets are closed from the full, unfiltered list.
		CloseCompletedGdapTickets(adminRelationships, testMode, daysBeforeExpiration);

		// orgsDict maps tenant ids to organization item ids and is the lookup used by
		// CheckDelegatedAdminRelationship.
		var orgsDict = GetTenantsWithAdminRelationships(adminRelationships, result, _taskManager.TopTask.PackageId);

		// OrderBy buffers and sorts the filtered relationships before the first iteration. The
		// order therefore follows the display names returned by the service, not the local names
		// substituted inside the loop.
		foreach (var adminRelationship in adminRelationships
			.Where(AdminRelationshipsFilter)
			.OrderBy(r => r.Customer.DisplayName))
		{
				var localOrg = GetOrgByTenantId(adminRelationship.Customer.TenantId, orgsDict);
				// Renaming changes the shared objects in adminRelationships, so relationship
				// titles show the local organization name when one exists.
				adminRelationship.Customer.DisplayName = localOrg?.Name ?? adminRelationship.Customer.DisplayName;

				// The full list, including filtered-out relationships, is passed along for the
				// sibling checks done during renewal.
				CheckDelegatedAdminRelationship(adminRelationship, orgsDict, result, gdapPolicy, adminRelationships, daysBeforeExpiration, testMode, createCwTicket, skipAfterHours, userId);
		}

		return result;
	}

	/// <summary>
	/// Failures are caught per relationship and written as task errors, so one failing relationship
	/// does not stop the loop in CheckDelegatedAdminRelationships.
	/// </summary>
	private void CheckDelegatedAdminRelationship(DelegatedAdminRelationship adminRelationship, IDictionary<string, int> orgItemIdsDictionary, ResultObject result, GdapPolicy gdapPolicy, IList<DelegatedAdminRelationship> adminRelationships, int daysBeforeExpiration, bool testMode,
		bool createCwTicket, bool skipAfterHours, int userId)
	{
		var relationshipTitle = $"Customer |{adminRelationship.Customer.DisplayName}|{adminRelationship.DisplayName}| ";

		try
		{
			// Only tenants with a local organization get full processing; the lookup key is the
			// upper-invariant tenant id.
			if (orgItemIdsDictionary.TryGetValue(adminRelationship.Customer.TenantId.ToUpperInvariant(), out var orgId))
			{
				var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(orgId);

				if (!organizationO365Settings.CustomerDeniesGdap)
				{
					CheckAdminRelationshipForTenant(adminRelationship, result, gdapPolicy, relationshipTitle, orgId, adminRelationships, daysBeforeExpiration, testMode, createCwTicket, skipAfterHours, userId);
				}
				else
				{
					var message = $"{relationshipTitle}Customer denies GDAP";

					LogResult(message, result, 1);
				}
			}
			else
			{
				// Unknown tenants are reported as warnings, unless the relationship is
				// ReadyToActivate, which passes without a message.
				if (adminRelationship.StatusType != DelegatedAdminRelationshipStatus.ReadyToActivate)
				{
					var message =
						$"{relationshipTitle}Tenant is not known in TalleRex. " +
						$"TenantID= {adminRelationship.Customer.TenantId}, " +
						$"StatusType= {adminRelationship.StatusType}";

					LogResult(message, result, 1);
				}
			}

			// Written on every path that does not throw, including the denied and skipped ones.
			var m = relationshipTitle + " was processed";
			_taskManager.Write(m);
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e, relationshipTitle ?? "");
		}
	}

	/// <summary>
	/// Order matters here. Renewal may create a replacement relationship before the customer
	/// reminder runs. Only Active relationships go on to the access-assignment checks; a
	/// ReadyToActivate one stops after the reminder.
	/// </summary>
	private void CheckAdminRelationshipForTenant(DelegatedAdminRelationship adminRelationship,
		ResultObject result,
		GdapPolicy gdapPolicy,
		string relationshipTitle,
		int itemId,
		IList<DelegatedAdminRelationship> adminRelationships,
		int daysBeforeExpiration,
		bool testMode,
		bool createCwTicket,
		bool skipAfterHours,
		int userId)
	{
		CheckForExpiringAndRenew(adminRelationship, relationshipTitle, result, itemId, adminRelationships, daysBeforeExpiration, testMode, createCwTicket, skipAfterHours, userId);

		// Passing null for the organization's relationships makes the reminder fetch them itself.
		SendCustomerInvitationIfNeed(adminRelationship, itemId, relationshipTitle, result, null, daysBeforeExpiration, gdapPolicy);

		if (adminRelationship.StatusType != DelegatedAdminRelationshipStatus.Active)
		{
			return;
		}

		var relationshipAccessAssignments = GetAccessAssignments(adminRelationship.Id).ToArray();

		// Existing assignments are only compared and reported. New ones are created only when
		// there are none and the display name marks the relationship as created here.
		if (relationshipAccessAssignments.Any())
		{
			CompareWithPolicy(gdapPolicy, adminRelationship, relationshipAccessAssignments, relationshipTitle, result, itemId);
		}
		else
		{
			if (IsCreatedInControlPanel(adminRelationship, gdapPolicy))
			{
				CreateAdminRelationshipAccessAssignments(itemId, adminRelationship);

				var message = relationshipTitle + "Access Assignments was created";
				LogResult(message, result, 1);

				// Settings are read after the assignments are created. An organization with a
				// tenant id but no tenant application client id gets its application registered.
				var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

				if (organizationO365Settings is {TenantId: not null, TenantApplicationClientId: null})
				{
					RegisterTenantApplicationAndEtc(result, relationshipTitle, itemId);
				}
			}
			else
			{
				var message = relationshipTitle + "Skipped Access Assignments creation (relationship not created in Control Panel)";

				LogResult(message, result, 1);
			}
		}
	}

	/// <summary>
	/// Example: with PartnerName "P1", "p1-Acme" counts (case is ignored), but "P1Acme" does not.
	/// </summary>
	private static bool IsCreatedInControlPanel(DelegatedAdminRelationship adminRelationship, GdapPolicy gdapPolicy)
	{
		return adminRelationship.DisplayName.StartsWith(gdapPolicy.PartnerName + "-", StringComparison.InvariantCultureIgnoreCase);
	}

	/// <summary>
	/// If registering the API client fails, nothing is logged here and post-processing is skipped.
	/// Otherwise post-processing runs with the user id that owns the organization's package.
	/// </summary>
	private void RegisterTenantApplicationAndEtc(ResultObject result, string relationshipTitle, int itemId)
	{
		var registerNewApiClientResult = O365RegisterNewApiClient(itemId);
		if (!registerNewApiClientResult.IsSuccess)
		{
			return;
		}

		var organization = _organizationController.Value.GetOrganization(itemId);
		var organizationPackage = _packageController.Value.GetPackage(organization.PackageId);

		CreateCustomerPostProcessing(null, itemId, string.Empty, organizationPackage.UserId);

		var message = relationshipTitle + "Tenant Application was registered and Post Processing was executed";
		LogResult(message, result, 1);
	}

	/// <summary>
	/// Keeps every status except the three terminated ones, Expired and ApprovalTimedOut.
	/// </summary>
	private static bool AdminRelationshipsFilter(DelegatedAdminRelationship r)
	{
		if (r.StatusType == DelegatedAdminRelationshipStatus.TerminatedByPartnerOnCustomer)
		{
			return false;
		}

		if (r.StatusType == DelegatedAdminRelationshipStatus.TerminateInCompleteByCustomer)
		{
			return false;
		}

		if (r.StatusType == DelegatedAdminRelationshipStatus.TerminatedByCustomer)
		{
			return false;
		}

		return r.StatusType != DelegatedAdminRelationshipStatus.Expired
		       && r.StatusType != DelegatedAdminRelationshipStatus.ApprovalTimedOut
		;
	}

	/// <summary>
	/// Acts only on ReadyToActivate relationships. The reminder is skipped with a warning when the
	/// organization's effective policy lists role ids that differ from the relationship's. A null
	/// effective policy, or a null role list, lets it proceed.
	/// </summary>
	private void SendCustomerInvitationIfNeed(DelegatedAdminRelationship adminRelationship, int itemId, string relationshipTitle, ResultObject result, List<DelegatedAdminRelationship> activeOrgRelationships, int daysBeforeExpiration, GdapPolicy gdapPolicy)
	{
		if (adminRelationship.StatusType != DelegatedAdminRelationshipStatus.ReadyToActivate)
		{
			return;
		}

		var effectivePolicy = ResolveEffectiveGdapPolicy(itemId, gdapPolicy);

		if (effectivePolicy?.RoleDefinitionsIds != null
			&& !RolesEqual(effectivePolicy.RoleDefinitionsIds, adminRelationship.AccessDetails.UnifiedRoles))
		{
			var skippedReminderMessage =
				$"{relationshipTitle} skipped reminder — does not match customer's effective "
				+ $"GDAP profile '{effectivePolicy.PolicyName}'";

			LogResult(skippedReminderMessage, result, 1);

			return;
		}

		var tenantId = adminRelationship.Customer.TenantId;

		// The invitation is sent only when the tenant has no Active relationship that is not
		// expiring within daysBeforeExpiration. Callers that already hold the organization's
		// relationships pass them in to avoid another fetch.
		if (!IsExistsRelationshipWithStatusAnd(activeOrgRelationships ?? GetDelegatedAdminRelationshipsForOrg(itemId).ToList(),
			    tenantId,
			    DelegatedAdminRelationshipStatus.Active,
			    r => !IsAdminRelationshipExpiring(r, daysBeforeExpiration)))
		{
			SendAdminRelationshipInvitation(itemId, adminRelationship.Id);

			var message = relationshipTitle + " Approval Invitation was sent to Customer";
			LogResult(message, result, 0);
		}
	}

	/// <summary>
	/// Severity 0 is written as normal output and sets IsSuccess to true. Any other value is
	/// written as a warning and sets it to false. Every message is added to InfoMessages.
	/// </summary>
	private void LogResult(string message,
		ResultObject result,
		int severity)
	{
		if (severity == 0)
		{
			_taskManager.Write(message);
		}
		else
		{
			_taskManager.WriteWarning(message);
		}

		result.InfoMessages.Add(message);
		result.IsSuccess = severity == 0;
	}

	/// <summary>
	/// Applies the same test as CheckPolicyMatchForAdminRelationship, but with assignments the
	/// caller already fetched.
	/// </summary>
	private void CompareWithPolicy(GdapPolicy gdapPolicy, DelegatedAdminRelationship adminRelationship, AccessAssignment[] relationshipAccessAssignments, string relationshipTitle, ResultObject result,
		int itemId)
	{
		var match = false;
		// The relationship is considered in-policy if its roles AND container list
		// match any one of the policies.
		foreach (var policy in gdapPolicy.AllPolicies)
		{
			if (RolesEqual(policy.RoleDefinitionsIds, adminRelationship.AccessDetails.UnifiedRoles)
				&& AccessAssignmentsEquals(policy.AccessAssignments.ToArray(), relationshipAccessAssignments))
			{
				match = true;
			}
		}

		if (!match)
		{
			var policyMsg = relationshipTitle + " Admin relationship is not equal Policy";
			LogResult(policyMsg, result, 1);

			// Termination applies only to relationships whose name starts with "Default" (case
			// ignored), and only when CheckPolicyMatchRelationshipExistsWithSaving reports true
			// for the organization. The && keeps that call from running for other names.
			if (adminRelationship.DisplayName.StartsWith("Default", StringComparison.InvariantCultureIgnoreCase)
			    && CheckPolicyMatchRelationshipExistsWithSaving(itemId))
			{
				CreateAdminRelationshipTerminateRequest(adminRelationship.Id);

				var message = relationshipTitle + " this Default Admin relationship was terminated";
				LogResult(message, result, 1);
			}
		}
	}

	private void CheckForExpiringAndRenew(DelegatedAdminRelationship adminRelationship, string relationshipTitle, ResultObject result, int itemId, IList<DelegatedAdminRelationship> adminRelationships, int daysBeforeExpiration,
		bool testMode, bool createCwTicket, bool skipAfterHours, int userId)
	{
		// Does nothing unless this relationship is expiring within daysBeforeExpiration.
		if (!IsAdminRelationshipExpiring(adminRelationship, daysBeforeExpiration))
		{
			return;
		}

		var tenantId = adminRelationship.Customer.TenantId;

		// Another Active, non-expiring relationship for the same tenant in the run's list (tenant
		// and id compared with EqualsCI) means a replacement already exists. In that case nothing
		// is reported or created.
		if (adminRelationships.Any(r => r.Customer.TenantId.EqualsCI(tenantId)
		                                && !r.Id.EqualsCI(adminRelationship.Id)
		                                && !IsAdminRelationshipExpiring(r, daysBeforeExpiration)
		                                && r.StatusType == DelegatedAdminRelationshipStatus.Active))
		{
			return;
		}

		// Only Active relationships produce the expiry warning and the optional ticket. An
		// expiring relationship in another status goes straight to the renewal check below.
		if (adminRelationship.StatusType == DelegatedAdminRelationshipStatus.Active)
		{
			var ticketNoMsg = string.Empty;

			if (createCwTicket)
			{
				var ticketId = CreateGdapTicket(adminRelationship, itemId, "Admin relationship will expire on", testMode);

				// In test mode the message shows "Yes" instead of a ticket id and no import
				// happens. Otherwise the import blocks the thread until it finishes.
				ticketNoMsg = testMode ? "Yes" : $"{ticketId}";

				if (!testMode)
				{
					_azureIndexTicketImporter.ImportTicket(ticketId, skipAfterHours, _taskManager.TopTask)
						.GetAwaiter().GetResult();
				}
			}

			// The "d" format writes EndDateTime as a short date in the current culture.
			string message = $"{relationshipTitle} Admin relationship will expire on " +
				$"|{adminRelationship.EndDateTime:d}|{ticketNoMsg}";

			LogResult(message, result, 1);
		}

		var activeOrgRelationships = GetDelegatedAdminRelationshipsForOrg(itemId).ToList();

		// A new relationship is created only when the tenant has neither a ReadyToActivate
		// relationship nor an Active, non-expiring one in the freshly fetched list.
		if (!IsExistsRelationshipWithStatusAnd(activeOrgRelationships, tenantId, DelegatedAdminRelationshipStatus.ReadyToActivate)
		    && !IsExistsRelationshipWithStatusAnd(activeOrgRelationships,
			    tenantId,
			    DelegatedAdminRelationshipStatus.Active,
			    r => !IsAdminRelationshipExpiring(r, daysBeforeExpiration)))
		{
			// The policy is reloaded from userId's settings, and the effective policy is resolved
			// with the expiring relationship. Its name, or an empty string when none resolves, is
			// passed to the creation call.
			var gdapPolicy = new GdapPolicy(_userController.Value.GetUserSettings(userId, UserSettings.AZURE_GDAP_POLICY));
			var effectivePolicy = ResolveEffectiveGdapPolicy(itemId, gdapPolicy, adminRelationship);

			var newAdminRel = CreateDelegatedAdminRelationship(itemId, effectivePolicy?.PolicyName ?? string.Empty);
			CreateAdminRelationshipApprovalRequest(newAdminRel.Id);

			var organization = _organizationController.Value.GetOrganization(itemId);

			var newRelationshipTitle = $"Customer |{organization.Name}|{newAdminRel.DisplayName}| ";
			var message = newRelationshipTitle + " Approval request was created";
			LogResult(message, result, 0);

			// The wait comes before the reminder, which only sends for a ReadyToActivate
			// relationship. The list fetched before creation is reused for the reminder.
			WaitApprovalPendingState(newAdminRel, itemId);

			SendCustomerInvitationIfNeed(newAdminRel, itemId, newRelationshipTitle, result, activeOrgRelationships, daysBeforeExpiration, gdapPolicy);
		}
	}
}
