/*
 * Exposes the esOrganizations user-role operations as pairs of blocking and asynchronous methods,
 * and each one forwards its arguments as a single POST to an endpoint under esOrganizations/
 * through the inherited SendPostRequestAsync. Every method resolves its endpoint address with
 * EnviromentHelper.GetUri and sends either the bare itemId or an anonymous object built from its
 * parameters. It then checks IsSuccess on the returned result. A failed result is turned into an
 * exception through GetException, while a successful one yields Data, or nothing for the void
 * calls. The blocking variants wrap the same request in AsyncHelpers.RunSync, and the methods
 * shown keep no fields of their own.
 */
using System;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

		/// <summary>
		/// Blocks the calling thread until the POST finishes by running the asynchronous send
		/// through AsyncHelpers.RunSync. The itemId alone is passed as the payload rather than
		/// being wrapped in a named property, unlike the multi-argument calls below.
		/// </summary>
		public UserRoleDefinition[] GetUserRoles(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleDefinition[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoles"), 
				itemId, 
				true
			));
			// A failed call never hands back partial Data. The exception produced by GetException
			// is thrown instead, so callers see server or transport failures only as exceptions,
			// the same way in every method here.
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Sends the same request as GetUserRoles without blocking. ConfigureAwait(false) lets the
		/// continuation run off the caller's synchronization context, which avoids a deadlock if
		/// some caller blocks on the returned task from a UI or request thread.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleDefinition[]> GetUserRolesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<UserRoleDefinition[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoles"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// The two identifiers are wrapped in an anonymous object, and its property names itemId
		/// and userRoleId define the payload fields. Renaming one changes what the endpoint
		/// receives, so the sync and async versions must be kept identical.
		/// </summary>
		public UserRoleDefinition GetUserRole(int itemId, int userRoleId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleDefinition, object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRole"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous counterpart of GetUserRole, with the same payload shape and the same
		/// failure handling.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleDefinition> GetUserRoleAsync(int itemId, int userRoleId)
		{
			var __result = await SendPostRequestAsync<UserRoleDefinition, object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRole"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Uses the same bare-itemId payload as GetUserRoles but a different endpoint, and
		/// deserializes Data as UserRoleReference elements.
		/// </summary>
		public UserRoleReference[] GetUserRoleReferences(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleReference[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleReferences"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		public async System.Threading.Tasks.Task<UserRoleReference[]> GetUserRoleReferencesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<UserRoleReference[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleReferences"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// A null sourceTemplateId, which is the default, is passed through unchanged rather than
		/// being dropped by this method. The returned int is whatever the endpoint reports in Data,
		/// since no local computation takes place.
		/// </summary>
		public int AddOrUpdateUserRole(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = null)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri($"esOrganizations/AddOrUpdateUserRole"), 
				new
				{
					itemId = itemId,
					userRole = userRole,
					sourceTemplateId = sourceTemplateId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Must send exactly the same three fields as the blocking AddOrUpdateUserRole so both
		/// paths behave alike on the server.
		/// </summary>
		public async System.Threading.Tasks.Task<int> AddOrUpdateUserRoleAsync(int itemId, UserRoleDefinition userRole, int? sourceTemplateId = null)
		{
			var __result = await SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri($"esOrganizations/AddOrUpdateUserRole"), 
				new
				{
					itemId = itemId,
					userRole = userRole,
					sourceTemplateId = sourceTemplateId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Uses the non-generic SendPostRequestAsync because no data comes back. The result is
		/// still checked, so a failed removal surfaces as an exception instead of passing silently.
		/// </summary>
		public void RemoveUserRole(int itemId, int userRoleId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri($"esOrganizations/RemoveUserRole"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
		}

		/// <summary>
		/// The awaited task completes without a value on success and faults with the GetException
		/// result on failure.
		/// </summary>
		public async System.Threading.Tasks.Task RemoveUserRoleAsync(int itemId, int userRoleId)
		{
			var __result = await SendPostRequestAsync(
				EnviromentHelper.GetUri($"esOrganizations/RemoveUserRole"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
		}

		/// <summary>
		/// Returns the endpoint's string array as is, and no filtering, sorting or de-duplication
		/// is done locally.
		/// </summary>
		public string[] GetDepartmentsFromUserRoles(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetDepartmentsFromUserRoles"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetDepartmentsFromUserRoles, sharing its endpoint and bare-itemId
		/// payload.
		/// </summary>
		public async System.Threading.Tasks.Task<string[]> GetDepartmentsFromUserRolesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<string[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetDepartmentsFromUserRoles"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Same pattern as GetDepartmentsFromUserRoles, but it targets the
		/// GetJobTitlesFromUserRoles endpoint.
		/// </summary>
		public string[] GetJobTitlesFromUserRoles(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetJobTitlesFromUserRoles"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetJobTitlesFromUserRoles.
		/// </summary>
		public async System.Threading.Tasks.Task<string[]> GetJobTitlesFromUserRolesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<string[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetJobTitlesFromUserRoles"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Returns the same element type as GetUserRoles, but from its own endpoint, so the two
		/// lists come from separate server calls.
		/// </summary>
		public UserRoleDefinition[] GetUserCreationRules(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleDefinition[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserCreationRules"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetUserCreationRules.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleDefinition[]> GetUserCreationRulesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<UserRoleDefinition[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserCreationRules"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// The bool is read straight from Data. Because failures throw, a false result means the
		/// endpoint reported success with false, not that the call failed.
		/// </summary>
		public bool HasUserRoles(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri($"esOrganizations/HasUserRoles"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of HasUserRoles, with the same meaning for false.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> HasUserRolesAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<bool, object>(
				EnviromentHelper.GetUri($"esOrganizations/HasUserRoles"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// All four arguments go into the payload unchanged. Null or empty jobTitle and department
		/// strings are not checked here, so their handling rests with the endpoint.
		/// </summary>
		public int[] GetMatchingUserRoleIds(int itemId, string jobTitle, string department, int locationId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetMatchingUserRoleIds"), 
				new
				{
					itemId = itemId,
					jobTitle = jobTitle,
					department = department,
					locationId = locationId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Must keep the same four property names as the blocking GetMatchingUserRoleIds.
		/// </summary>
		public async System.Threading.Tasks.Task<int[]> GetMatchingUserRoleIdsAsync(int itemId, string jobTitle, string department, int locationId)
		{
			var __result = await SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetMatchingUserRoleIds"), 
				new
				{
					itemId = itemId,
					jobTitle = jobTitle,
					department = department,
					locationId = locationId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// The userRoleIds array is sent as given, and an empty or null array is not rejected
		/// locally. The UserRoleMergeResult comes back as the endpoint built it.
		/// </summary>
		public UserRoleMergeResult MergeUserRoles(int itemId, int[] userRoleIds)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleMergeResult, object>(
				EnviromentHelper.GetUri($"esOrganizations/MergeUserRoles"), 
				new
				{
					itemId = itemId,
					userRoleIds = userRoleIds
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of MergeUserRoles.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleMergeResult> MergeUserRolesAsync(int itemId, int[] userRoleIds)
		{
			var __result = await SendPostRequestAsync<UserRoleMergeResult, object>(
				EnviromentHelper.GetUri($"esOrganizations/MergeUserRoles"), 
				new
				{
					itemId = itemId,
					userRoleIds = userRoleIds
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Both ids go into the payload, itemId together with accountId, and the endpoint returns
		/// UserRoleReference elements for that account.
		/// </summary>
		public UserRoleReference[] GetUserRoleAssignments(int itemId, int accountId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleReference[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignments"), 
				new
				{
					itemId = itemId,
					accountId = accountId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetUserRoleAssignments.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleReference[]> GetUserRoleAssignmentsAsync(int itemId, int accountId)
		{
			var __result = await SendPostRequestAsync<UserRoleReference[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignments"), 
				new
				{
					itemId = itemId,
					accountId = accountId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// This call is void, so success yields nothing. sourceDetail defaults to null and is sent
		/// alongside the account and role ids without any local validation.
		/// </summary>
		public void AssignUserRolesOnCreate(int itemId, int accountId, int[] userRoleIds, string sourceDetail = null)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri($"esOrganizations/AssignUserRolesOnCreate"), 
				new
				{
					itemId = itemId,
					accountId = accountId,
					userRoleIds = userRoleIds,
					sourceDetail = sourceDetail
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
		}

		/// <summary>
		/// Asynchronous form of AssignUserRolesOnCreate, and it must keep the same four payload
		/// fields.
		/// </summary>
		public async System.Threading.Tasks.Task AssignUserRolesOnCreateAsync(int itemId, int accountId, int[] userRoleIds, string sourceDetail = null)
		{
			var __result = await SendPostRequestAsync(
				EnviromentHelper.GetUri($"esOrganizations/AssignUserRolesOnCreate"), 
				new
				{
					itemId = itemId,
					accountId = accountId,
					userRoleIds = userRoleIds,
					sourceDetail = sourceDetail
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
		}

		/// <summary>
		/// Queries the same itemId and accountId pair as GetUserRoleAssignments, but against a
		/// separate endpoint that returns UserRoleAssignmentInfo elements.
		/// </summary>
		public UserRoleAssignmentInfo[] GetUserRoleAssignmentDetails(int itemId, int accountId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleAssignmentInfo[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignmentDetails"), 
				new
				{
					itemId = itemId,
					accountId = accountId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetUserRoleAssignmentDetails.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleAssignmentInfo[]> GetUserRoleAssignmentDetailsAsync(int itemId, int accountId)
		{
			var __result = await SendPostRequestAsync<UserRoleAssignmentInfo[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignmentDetails"), 
				new
				{
					itemId = itemId,
					accountId = accountId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Keyed by userRoleId rather than accountId, so it queries in the opposite direction from
		/// GetUserRoleAssignments.
		/// </summary>
		public UserRoleAssignedUser[] GetUserRoleAssignedUsers(int itemId, int userRoleId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleAssignedUser[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignedUsers"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetUserRoleAssignedUsers.
		/// </summary>
		public async System.Threading.Tasks.Task<UserRoleAssignedUser[]> GetUserRoleAssignedUsersAsync(int itemId, int userRoleId)
		{
			var __result = await SendPostRequestAsync<UserRoleAssignedUser[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignedUsers"), 
				new
				{
					itemId = itemId,
					userRoleId = userRoleId
				}
			, true).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Sends only itemId, and the returned int array is passed through untouched.
		/// </summary>
		public int[] GetUsersWithUserRoleIds(int itemId)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUsersWithUserRoleIds"), 
				itemId, 
				true
			));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// Asynchronous form of GetUsersWithUserRoleIds.
		/// </summary>
		public async System.Threading.Tasks.Task<int[]> GetUsersWithUserRoleIdsAsync(int itemId)
		{
			var __result = await SendPostRequestAsync<int[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUsersWithUserRoleIds"), 
				itemId, 
				true
			).ConfigureAwait(false);
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

		/// <summary>
		/// The optional filters accountId and userRoleId default to null, and top defaults to 100.
		/// For example, calling with itemId 5 alone sends itemId = 5, accountId = null, userRoleId
		/// = null and top = 100. None of these values is validated here, so a zero or negative top
		/// reaches the endpoint unchanged.
		/// </summary>
		public UserRoleAssignmentHistoryEntry[] GetUserRoleAssignmentHistory(int itemId, int? accountId = null, int? userRoleId = null, int top = 100)
		{
			var __result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleAssignmentHistoryEntry[], object>(
				EnviromentHelper.GetUri($"esOrganizations/GetUserRoleAssignmentHistory"), 
				new
				{
					itemId = itemId,
					accountId = accountId,
					userRoleId = userRoleId,
					top = top
				}
			, true));
			if (!__result.IsSuccess)
			{
				throw __result.GetException();
			}
			return __result.Data;
		}

	}

}
