using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
	/// <summary>
	/// Business layer of the User Roles of an organization.
	///
	/// A User Role owns the identity conditions of a role (Job Title / Department / Location),
	/// Not-Managed settings and desired settings. Every user assigned to the User Role keeps a
	/// cached compliance status. The organization context (Id) is required by every method.
	/// Write operations run as background tasks and are logged.
	/// </summary>
	internal sealed class UserRoleDefinitionService : IUserRoleDefinitionService
	{
		#region Dependencies

		private readonly IDbContextFactory dbContextFactory;
		private readonly ITaskManager taskManager;
		private readonly Defer<IOrganizationController> organizationController;
		private readonly Defer<IObjectAuditLogController> objectAuditLog;
		private readonly UserRoleTemplateService templates;
		private readonly UserRoleStore store;
		private readonly UserRoleTemplatePushService push;
		private readonly UserRoleHistoryService history;

		#endregion

		#region Constructors

		public UserRoleDefinitionService(
			IDbContextFactory dbContextFactory,
			ITaskManager taskManager,
			Defer<IOrganizationController> organizationController,
			Defer<IObjectAuditLogController> objectAuditLog,
			UserRoleTemplateService templates,
			UserRoleStore store,
			UserRoleTemplatePushService push,
			UserRoleHistoryService history)
		{
			this.dbContextFactory = dbContextFactory;
			this.taskManager = taskManager;
			this.organizationController = organizationController;
			this.objectAuditLog = objectAuditLog;
			this.templates = templates;
			this.store = store;
			this.push = push;
			this.history = history;
		}

		#endregion

		#region Reads

		/// <summary>
		/// Gets the User Roles of the organization, ordered by name, with the assigned users
		/// count and the linked template info of each User Role
		/// </summary>
		public UserRoleDefinition[] GetUserRoles(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				var roles = UserRolesShared.WithSettings(db.UserRoles.AsNoTracking())
					.Where(r => r.OrgItemId == itemId)
					.OrderBy(r => r.Name)
					.ToList()
					.ToArray<UserRolesEntity, UserRoleDefinition>(EsMapper.ToUserRoleDefinition);
				UserRolesShared.FillAssignedUsersCount(db, roles);
				this.templates.FillTemplateInfo(db, itemId, roles);
				return roles;
			}
		}

		/// <summary>
		/// Gets a User Role of the organization with its settings and the assigned users count.
		/// Null if the User Role does not exist in the organization
		/// </summary>
		public UserRoleDefinition GetUserRole(int itemId, int userRoleId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				var role = UserRolesShared.WithSettings(db.UserRoles.AsNoTracking())
					.FirstOrDefault(r => r.Id == userRoleId && r.OrgItemId == itemId);
				if (role == null)
					return null;

				var roleDefinition = EsMapper.ToUserRoleDefinition(role);
				UserRolesShared.FillAssignedUsersCount(db, new[] { roleDefinition });
				this.templates.FillTemplateInfo(db, itemId, new[] { roleDefinition });
				return roleDefinition;
			}
		}

		/// <summary>
		/// Gets a compact id/name/manual-assignment-hint list of the User Roles of the organization
		/// </summary>
		public UserRoleReference[] GetUserRoleReferences(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				return db.UserRoles.AsNoTracking()
					.Where(r => r.OrgItemId == itemId)
					.Select(r => new { r.Id, r.Name, r.JobTitle, r.Department, r.LocationId })
					.ToList()
					.OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase)
					.ThenBy(r => r.Id)
					.Select(r => new UserRoleReference
					{
						Id = r.Id,
						Name = r.Name,
						IsManualOnly = String.IsNullOrWhiteSpace(r.JobTitle) && String.IsNullOrWhiteSpace(r.Department) && r.LocationId == null
					})
					.ToArray();
			}
		}

		#endregion

		#region User Role CRUD

		/// <summary>
		/// Creates/updates a User Role of the organization with its conditions and settings and
		/// re-checks its assigned users. Returns the User Role Id
		/// </summary>
		public int AddOrUpdateUserRole(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = default(int?))
		{
			#region Check Parameters

			if (userRole == null)
				throw new ArgumentNullException(nameof(userRole));

			#endregion

			var isNew = userRole.Id <= 0;
			using (var task = this.taskManager.StartTask(
				"USER_ROLES",
				isNew ? "ADD_USER_ROLE" : "UPDATE_USER_ROLE",
				itemId))
			{
				this.taskManager.ItemName = userRole.Name;

				try
				{
					// A missing organization is rejected before validation or any database work,
					// so nothing is saved for an organization that no longer exists.
					if (this.organizationController.Value.GetOrganization(itemId) == null)
						throw new ArgumentException("Organization not found");

					// normalize and validate the definition before anything is persisted
					UserRoleDefinitionRules.NormalizeAndValidate(userRole, false);
					// The name is set again because NormalizeAndValidate may have changed it, for
					// example by trimming; the task log should show the name that is actually
					// stored.
					this.taskManager.ItemName = userRole.Name;
					this.taskManager.Write(
						$"{(isNew ? "Creating" : "Updating")} User Role '{userRole.Name}' (Id={userRole.Id}) in organization {itemId}" +
						(sourceTemplateId.HasValue ? $" from template {sourceTemplateId}" : String.Empty));

					using (var db = this.dbContextFactory.Create())
					{
						// fail fast for the unique name and the organization item references
						UserRolesShared.EnsureUniqueName(db, itemId, null, userRole.Id, userRole.Name);
						UserRolesShared.EnsureOrganizationItems(db, itemId, userRole);

						// a template is only linked when a User Role is created from it
						int? linkedTemplateId = null;
						string baselineHash = null;
						// The template is demanded only for a new role, so an update that passes a
						// template id never throws for an unavailable template; it is logged and
						// ignored instead.
						if (isNew && sourceTemplateId.HasValue)
						{
							var availability = this.templates.DemandSelfServiceTemplate(itemId, sourceTemplateId.Value);
							linkedTemplateId = sourceTemplateId;
							// The baseline hash is taken from the resolved template at creation
							// time and stored with the link, so later template changes can be
							// detected by comparing against it.
							baselineHash = this.push.ResolvedTemplateBaselineHash(availability.Role, itemId);
						}
						else if (sourceTemplateId.HasValue)
							this.taskManager.Write(
								$"sourceTemplateId {sourceTemplateId} ignored: it is only used when a User Role is created");

						// capture the prior definition BEFORE the save
						var oldRole = isNew
							? null
							: this.store.LoadRoles(itemId, new[] { userRole.Id }).FirstOrDefault();

						UserRolesEntity role;
						try
						{
							role = this.store.SaveRoleEntity(
								db,
								userRole,
								r => r.Id == userRole.Id && r.OrgItemId == itemId,
								e =>
								{
									e.OrgItemId = itemId;
									// Only a new role gets the link fields; an update leaves
									// TemplateId, TemplateAppliedDate and TemplateAppliedHash as
									// they were.
									if (isNew && linkedTemplateId.HasValue)
									{
										// the template link and the baseline hash of the applied template
										e.TemplateId = linkedTemplateId;
										e.TemplateAppliedDate = DateTime.UtcNow;
										e.TemplateAppliedHash = baselineHash;
									}
								});
						}
						catch (Microsoft.EntityFrameworkCore.DbUpdateException ex)
							when (UserRolesShared.MapDuplicateKey(ex) is Exception duplicate)
						{
							this.taskManager.WriteWarning(
								ex,
								$"User Role '{userRole.Name}' could not be saved in organization {itemId}: duplicate key");
							throw duplicate;
						}

						// the assigned accounts and users; their cached compliance statuses were
						// created under the old settings and are dropped
						var (accountIds, assignedUserIds) = UserRolesShared.GetAssignedAccountIds(db, role.Id);
						var droppedCompliance = 0;
						// An empty list skips the query and the SaveChanges round trip. Rows are
						// matched by account id, so every cached status of an assigned account is
						// dropped, including statuses kept for other roles that account holds.
						if (accountIds.Count > 0)
						{
							var complianceRows = db.UserRoleComplianceStatus
								.Where(s => accountIds.Contains(s.AccountId))
								.ToList();
							droppedCompliance = complianceRows.Count;
							db.UserRoleComplianceStatus.RemoveRange(complianceRows);
							db.SaveChanges();
						}

						this.taskManager.Write(
							$"User Role '{role.Name}' saved (Id={role.Id}): {accountIds.Count} assigned user(s), {droppedCompliance} cached compliance status(es) dropped");
						this.store.LogDefinitionSummary(oldRole, userRole, role.Id);

						// an updated User Role re-checks its assigned users under the new settings
						if (!isNew)
							this.store.QueueRecheckOfAssignedUsers(itemId, role.Id, assignedUserIds);

						// a new User Role reconciles the org's compliance check task
						if (isNew)
							this.organizationController.Value.ReconcileActiveUserRolesComplianceCheckTaskForOrg(itemId);

						return role.Id;
					}
				}
				catch (Exception exception)
				{
					throw this.taskManager.WriteError(
						exception,
						$"Saving User Role '{userRole.Name}' (Id={userRole.Id}) in organization {itemId} failed");
				}
			}
		}

		/// <summary>
		/// Deletes a User Role of the organization. A User Role that is assigned to users can not
		/// be deleted
		/// </summary>
		public void RemoveUserRole(int itemId, int userRoleId)
		{
			using (var task = this.taskManager.StartTask("USER_ROLES", "DELETE_USER_ROLE", itemId))
			{
				try
				{
					using (var db = this.dbContextFactory.Create())
					using (var tr = UserRolesShared.BeginSerializable(db))
					{
						// serializable: the assignments count and the delete see one snapshot
						var role = db.UserRoles
							.FirstOrDefault(r => r.Id == userRoleId && r.OrgItemId == itemId);
						// Deleting an id that is missing or belongs to another organization
						// returns without error, so repeated deletes are harmless.
						if (role == null)
						{
							// a missing User Role is not an error
							this.taskManager.Write(
								$"User Role {userRoleId} was not found in organization {itemId} - nothing to delete");
							return;
						}

						this.taskManager.ItemName = role.Name;
						var assigned = db.UserRoleAssignments.Count(a => a.UserRoleId == userRoleId);
						if (assigned > 0)
						{
							this.taskManager.Write(
								$"User Role '{role.Name}' (Id={userRoleId}) is assigned to {assigned} user(s) - not deleted");
							// The -5310 business error is raised inside the try and passes through
							// WriteError like any other failure.
							throw BusinessErrorCodes.Exception(
								-5310,
								$"The User Role '{role.Name}' is assigned to {assigned} user(s) and cannot be deleted. Remove it from those users first.");
						}

						db.UserRoles.Remove(role);
						db.SaveChanges();
						// The transaction is committed only after SaveChanges succeeds; any
						// exception before this point disposes tr, which rolls back.
						tr?.Commit();

						this.taskManager.Write(
							$"User Role '{role.Name}' (Id={userRoleId}) deleted from organization {itemId}");

						// a User Role removal reconciles the org's compliance check task
						this.organizationController.Value.ReconcileActiveUserRolesComplianceCheckTaskForOrg(itemId);
					}
				}
				catch (Exception exception)
				{
					throw this.taskManager.WriteError(
						exception,
						$"Deleting User Role {userRoleId} of organization {itemId} failed");
				}
			}
		}

		#endregion

		#region Utility

		/// <summary>
		/// Gets the distinct Departments of the User Roles of the organization
		/// </summary>
		public string[] GetDepartmentsFromUserRoles(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				// Null and empty values are left out. Distinct uses the database's own comparison,
				// so whether values that differ only in case are kept apart depends on the
				// collation.
				return db.UserRoles
					.Where(r => r.OrgItemId == itemId && r.Department != null && r.Department != String.Empty)
					.Select(r => r.Department)
					.Distinct()
					.ToArray();
			}
		}

		/// <summary>
		/// Gets the distinct Job Titles of the User Roles of the organization
		/// </summary>
		public string[] GetJobTitlesFromUserRoles(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				return db.UserRoles
					.Where(r => r.OrgItemId == itemId && r.JobTitle != null && r.JobTitle != String.Empty)
					.Select(r => r.JobTitle)
					.Distinct()
					.ToArray();
			}
		}

		/// <summary>
		/// Deletes ALL User Roles (their user assignments go with them) of the organization.
		/// Organization deletion flow. The User Roles assignment history of the organization
		/// is purged first; a failure there is logged and the deletion goes on
		/// </summary>
		public void DeleteOrganizationUserRoles(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				// The history purge is allowed to fail: the error is logged and not rethrown, so
				// organization deletion always goes on to remove the roles.
				try
				{
					var purged = this.history.PurgeOrganizationHistory(db, itemId);
					if (purged > 0)
						this.taskManager.Write(
							$"Deleted {purged} User Roles assignment history row(s) of deleted organization {itemId}");
				}
				catch (Exception exception)
				{
					this.taskManager.WriteError(
						exception,
						$"Deleting the User Roles assignment history of deleted organization {itemId} failed");
				}

				var roles = db.UserRoles
					.Where(r => r.OrgItemId == itemId)
					.ToList();
				// An organization with no roles returns early and does not call SaveChanges.
				if (roles.Count == 0)
				{
					this.taskManager.Write($"Organization {itemId} has no User Roles to delete");
					return;
				}

				var roleIds = roles.Select(r => r.Id).ToList();
				// The assignments are counted before the delete, because once RemoveRange and
				// SaveChanges have run they are gone and only this count remains for the log.
				var assigned = db.UserRoleAssignments.Count(a => roleIds.Contains(a.UserRoleId));
				db.UserRoles.RemoveRange(roles);
				db.SaveChanges();
				this.taskManager.Write(
					$"Deleted {roles.Count} User Role(s) of deleted organization {itemId} ({assigned} user assignment(s) removed with them)");
			}
		}

		#endregion

		#region Matching / merging / compliance

		/// <summary>
		/// Gets the ids of the User Roles whose definition matches a Job Title/Department/Location
		/// triple. A triple no User Role of the organization matches returns an empty id array
		/// </summary>
		public int[] GetMatchingUserRoleIds(int itemId, string jobTitle, string department, int locationId)
		{
			try
			{
				var organizationRoles = this.store.LoadRoleConditions(itemId);
				var matches = UserRoleMatcher.FindMatches(organizationRoles, jobTitle, department, locationId);
				this.taskManager.Write(
					$"Matching User Roles of organization {itemId} for Job Title '{jobTitle}', Department '{department}', " +
					$"Location {locationId}: {organizationRoles.Count} User Role(s) checked");
				if (matches.Length == 0)
					this.taskManager.Write("No User Role matched");
				foreach (var match in matches)
					this.taskManager.Write($"Matched User Role '{match.Name}' (Id={match.Id}) by {UserRolesShared.DescribeConditions(match)}");
				return matches.Select(r => r.Id).ToArray();
			}
			catch (Exception exception)
			{
				throw this.taskManager.WriteError(
					exception,
					$"Matching User Roles of organization {itemId} failed");
			}
		}

		/// <summary>
		/// Merges the settings of the given User Roles of the organization. Role ids the
		/// organization does not own are skipped
		/// </summary>
		public UserRoleMergeResult MergeUserRoles(int itemId, int[] userRoleIds)
		{
			try
			{
				// A null list counts as empty and duplicate ids are merged into one. Example: [3,
				// 3, 7] gives ids [3, 7], and if only 3 belongs to the organization, one id (7) is
				// reported as left out.
				var ids = (userRoleIds ?? new int[0]).Distinct().ToList();
				var roles = ids.Count == 0
					? new List<UserRoleDefinition>()
					: this.store.LoadRoles(itemId, ids);
				this.taskManager.Write(
					$"Merging {roles.Count} User Role(s) of organization {itemId}: " +
					(roles.Count == 0
						? "none requested"
						: String.Join(", ", roles.Select(r => $"'{r.Name}' (Id={r.Id})"))));
				if (roles.Count < ids.Count)
					this.taskManager.WriteWarning(
						$"{ids.Count - roles.Count} requested User Role id(s) are not in organization {itemId} and were left out: " +
						String.Join(", ", ids.Where(i => roles.All(r => r.Id != i))));

				// Merge is called even with no roles, so the caller always gets a result object,
				// never null.
				var result = UserRoleMerger.Merge(roles);
				if (result.Conflicts.Count > 0)
					this.taskManager.Write(
						$"{result.Conflicts.Count} setting(s) conflict between the User Roles: " +
						String.Join(", ", result.Conflicts.Select(c => c.DisplayName ?? c.Key)));
				return result;
			}
			catch (Exception exception)
			{
				throw this.taskManager.WriteError(
					exception,
					$"Merging User Roles of organization {itemId} failed");
			}
		}

		/// <summary>
		/// Does the organization have any User Role?
		/// </summary>
		public bool HasUserRoles(int itemId)
		{
			using (var db = this.dbContextFactory.Create())
				return db.UserRoles.Any(r => r.OrgItemId == itemId);
		}

		/// <summary>
		/// Gets the User Roles a user is assigned to
		/// </summary>
		public UserRoleReference[] GetUserRoleAssignments(int itemId, int accountId)
		{
			using (var db = this.dbContextFactory.Create())
			{
				// The account is checked against the organization first; the query below also
				// filters on the role's organization, so roles of other organizations never appear
				// in the result.
				this.store.EnsureAccountInOrganization(db, itemId, accountId);
				return db.UserRoleAssignments
					.Where(a => a.AccountId == accountId && a.UserRole.OrgItemId == itemId)
					.OrderBy(a => a.UserRole.Name)
					.Select(a => new UserRoleReference { Id = a.UserRoleId, Name = a.UserRole.Name })
					.ToArray();
			}
		}

		/// <summary>
		/// Records the assignments made when a user is created (esOrganizations.AssignUserRolesOnCreate, the "Create User
		/// screen"); source and sourceDetail say where they came from. The assignment rows and their history are written as
		/// UserRoleHistoryService.RecordAssignment writes them for an apply; ids of roles not in the organization are skipped
		/// the way RemoveUserRole skips them.
		/// </summary>
		public Task AssignUserRolesOnCreate(int itemId, int accountId, int[] userRoleIds, string source, string sourceDetail = null)
		{
			using (var task = this.taskManager.StartTask("USER_ROLES", "ASSIGN_USER_ROLES_ON_CREATE", itemId))
			{
				try
				{
					var ids = (userRoleIds ?? Array.Empty<int>()).Distinct().ToList();
					if (ids.Count == 0)
						return Task.CompletedTask;

					Dictionary<int, string> names;
					using (var db = this.dbContextFactory.Create())
					{
						this.store.EnsureAccountInOrganization(db, itemId, accountId);
						names = db.UserRoles.AsNoTracking()
							.Where(r => ids.Contains(r.Id) && r.OrgItemId == itemId)
							.ToDictionary(r => r.Id, r => r.Name);
					}

					foreach (var id in ids)
					{
						if (!names.TryGetValue(id, out var name))
						{
							this.taskManager.Write($"User Role {id} was not found in organization {itemId} - not assigned");
							continue;
						}
						if (!this.history.RecordAssignment(itemId, accountId, id, name, source, sourceDetail))
							this.taskManager.Write($"User Role '{name}' is already assigned to account {accountId}");
					}
					return Task.CompletedTask;
				}
				catch (Exception exception)
				{
					throw this.taskManager.WriteError(
						exception,
						$"Assigning User Roles to new account {accountId} of organization {itemId} failed");
				}
			}
		}

		#endregion
	}
}
