/*
 * Client proxy calls that send user-role history, drift, match, compliance, preview, assignment
 * and fix operations to the enterprise server as HTTP POST requests. Each call builds its address
 * from a fixed relative path with EnviromentHelper.GetUri and posts its arguments, mostly as an
 * anonymous object. A response with IsSuccess false is turned into the exception from
 * GetException, and a successful one returns response.Data unchanged. Most operations come in
 * pairs: the async method awaits SendPostRequestAsync directly, and the sync one runs the same
 * request through AsyncHelpers.RunSync and blocks until it finishes. Apart from what the
 * ServiceProxy base holds, the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

		/// <summary>
		/// Returns role-assignment history entries for item itemId. accountId and userRoleId are
		/// nullable and default to null, and top defaults to 100. All four are posted unchanged,
		/// with no range or null check here, so a top of 0 or a negative value is sent as given.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleAssignmentHistoryEntry[]> GetUserRoleAssignmentHistoryAsync(int itemId, int? accountId = null, int? userRoleId = null, int top = 100)
		{
			// The anonymous object's property names are taken from the parameter names, and they
			// are the field names that go out in the request. Renaming a parameter therefore
			// changes what the server receives.
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleAssignmentHistoryEntry[], object>(EnviromentHelper.GetUri(@"esOrganizations/GetUserRoleAssignmentHistory"), new
			{
				itemId,
				accountId,
				userRoleId,
				top,
			});

			// A failure is raised as an exception rather than returned, so Data is read only after
			// a successful response and callers never get a failed call back as a normal result.
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Blocking form of the drift report request. It uses the same endpoint and body as
		/// GetUserRolesDriftReportAsync.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleDriftReportRow[] GetUserRolesDriftReport(int itemId)
		{
			// Unlike the other calls, the body is the bare itemId rather than an object with an
			// itemId field. If the body shape changes, change it here and in the async variant
			// together, since both post to the same path.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleDriftReportRow[], object>(EnviromentHelper.GetUri(@"esOrganizations/GetUserRolesDriftReport"), itemId));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of the drift report. It returns the same UserRoleDriftReportRow array as
		/// the blocking call.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleDriftReportRow[]> GetUserRolesDriftReportAsync(int itemId)
		{
			// The integer is posted on its own, matching the sync variant exactly.
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleDriftReportRow[], object>(EnviromentHelper.GetUri(@"esOrganizations/GetUserRolesDriftReport"), itemId);

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Posts a job title, department and location id for item itemId and returns an array of
		/// UserRoleMatchExplanation. The strings are not checked here, so null or empty values go
		/// to the server as they are.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleMatchExplanation[] ExplainUserRoleMatch(int itemId, string jobTitle, string department, int locationId)
		{
			// RunSync wraps the async POST and holds the calling thread until it completes, so the
			// result and any exception come back on that thread.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleMatchExplanation[], object>(EnviromentHelper.GetUri(@"esOrganizations/ExplainUserRoleMatch"), new
			{
				itemId,
				jobTitle,
				department,
				locationId,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of ExplainUserRoleMatch, with the same four fields and the same endpoint.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleMatchExplanation[]> ExplainUserRoleMatchAsync(int itemId, string jobTitle, string department, int locationId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleMatchExplanation[], object>(EnviromentHelper.GetUri(@"esOrganizations/ExplainUserRoleMatch"), new
			{
				itemId,
				jobTitle,
				department,
				locationId,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Checks one account, accountId, inside item itemId and returns a single
		/// UserRoleComplianceResult rather than an array.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleComplianceResult CheckUserRolesCompliance(int itemId, int accountId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleComplianceResult, object>(EnviromentHelper.GetUri(@"esOrganizations/CheckUserRolesCompliance"), new
			{
				itemId,
				accountId,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			// Data is returned exactly as the response carries it; nothing is copied or checked
			// here.
			return response.Data;
		}

		/// <summary>
		/// Awaitable form of the single-account compliance check.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleComplianceResult> CheckUserRolesComplianceAsync(int itemId, int accountId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleComplianceResult, object>(EnviromentHelper.GetUri(@"esOrganizations/CheckUserRolesCompliance"), new
			{
				itemId,
				accountId,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Requests a UserRoleChangePreview for adding role userRoleId to account accountId. The
		/// request is shaped exactly like PreviewRemoveUserRole's and only the path differs, so a
		/// wrong path would silently swap the two operations.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview PreviewAssignUserRole(int itemId, int accountId, int userRoleId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewAssignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of PreviewAssignUserRole.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview> PreviewAssignUserRoleAsync(int itemId, int accountId, int userRoleId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewAssignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Same three fields as PreviewAssignUserRole, sent to the PreviewRemoveUserRole path and
		/// returning the same preview type.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview PreviewRemoveUserRole(int itemId, int accountId, int userRoleId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewRemoveUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of PreviewRemoveUserRole.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview> PreviewRemoveUserRoleAsync(int itemId, int accountId, int userRoleId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleChangePreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewRemoveUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends the assignment with the caller's changeKeys array and returns a
		/// UserRoleApplyResult. The array is posted as given, whether it is empty or null.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult AssignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/AssignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
				changeKeys,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of AssignUserRole, with the same four fields.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult> AssignUserRoleAsync(int itemId, int accountId, int userRoleId, string[] changeKeys)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/AssignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
				changeKeys,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Mirrors AssignUserRole field for field and only the path differs. Both return
		/// UserRoleApplyResult.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult UnassignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/UnassignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
				changeKeys,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of UnassignUserRole.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult> UnassignUserRoleAsync(int itemId, int accountId, int userRoleId, string[] changeKeys)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/UnassignUserRole"), new
			{
				itemId,
				accountId,
				userRoleId,
				changeKeys,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Sends issueKeys instead of a role id and returns the same UserRoleApplyResult type as
		/// assign and unassign.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult FixUserRoleIssues(int itemId, int accountId, string[] issueKeys)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/FixUserRoleIssues"), new
			{
				itemId,
				accountId,
				issueKeys,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of FixUserRoleIssues.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult> FixUserRoleIssuesAsync(int itemId, int accountId, string[] issueKeys)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleApplyResult, object>(EnviromentHelper.GetUri(@"esOrganizations/FixUserRoleIssues"), new
			{
				itemId,
				accountId,
				issueKeys,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Applies one role to every id in accountIds within a single request and returns a list of
		/// UserRoleBulkResult. includeLicenses defaults to false, and that false is still posted
		/// when the caller omits it.
		/// </summary>
		public IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult> AssignUserRoleBulk(int itemId, int[] accountIds, int userRoleId, bool includeLicenses = false)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>, object>(EnviromentHelper.GetUri(@"esOrganizations/AssignUserRoleBulk"), new
			{
				itemId,
				accountIds,
				userRoleId,
				includeLicenses,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			// The list is returned exactly as deserialized from the response.
			return response.Data;
		}

		/// <summary>
		/// Awaitable form of AssignUserRoleBulk, with the same default for includeLicenses.
		/// </summary>
		public async Task<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>> AssignUserRoleBulkAsync(int itemId, int[] accountIds, int userRoleId, bool includeLicenses = false)
		{
			var response = await SendPostRequestAsync<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>, object>(EnviromentHelper.GetUri(@"esOrganizations/AssignUserRoleBulk"), new
			{
				itemId,
				accountIds,
				userRoleId,
				includeLicenses,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Bulk removal sends no includeLicenses field, so its request has one fewer field than
		/// AssignUserRoleBulk's.
		/// </summary>
		public IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult> UnassignUserRoleBulk(int itemId, int[] accountIds, int userRoleId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>, object>(EnviromentHelper.GetUri(@"esOrganizations/UnassignUserRoleBulk"), new
			{
				itemId,
				accountIds,
				userRoleId,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of UnassignUserRoleBulk.
		/// </summary>
		public async Task<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>> UnassignUserRoleBulkAsync(int itemId, int[] accountIds, int userRoleId)
		{
			var response = await SendPostRequestAsync<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>, object>(EnviromentHelper.GetUri(@"esOrganizations/UnassignUserRoleBulk"), new
			{
				itemId,
				accountIds,
				userRoleId,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Checks several accounts in one request but returns a single UserRoleBulkCheckSummary
		/// rather than a list.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkCheckSummary CheckUserRolesComplianceBulk(int itemId, int[] accountIds)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkCheckSummary, object>(EnviromentHelper.GetUri(@"esOrganizations/CheckUserRolesComplianceBulk"), new
			{
				itemId,
				accountIds,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of CheckUserRolesComplianceBulk.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkCheckSummary> CheckUserRolesComplianceBulkAsync(int itemId, int[] accountIds)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkCheckSummary, object>(EnviromentHelper.GetUri(@"esOrganizations/CheckUserRolesComplianceBulk"), new
			{
				itemId,
				accountIds,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Returns one UserRoleBulkFixPreview object for the whole accountIds set.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkFixPreview PreviewFixUserRoleIssuesBulk(int itemId, int[] accountIds)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkFixPreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewFixUserRoleIssuesBulk"), new
			{
				itemId,
				accountIds,
			}));

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Awaitable form of PreviewFixUserRoleIssuesBulk.
		/// </summary>
		public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkFixPreview> PreviewFixUserRoleIssuesBulkAsync(int itemId, int[] accountIds)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkFixPreview, object>(EnviromentHelper.GetUri(@"esOrganizations/PreviewFixUserRoleIssuesBulk"), new
			{
				itemId,
				accountIds,
			});

			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}

		/// <summary>
		/// Posts accountIds, excludedKinds and includeLicenses, which defaults to false, and
		/// returns a list of UserRoleBulkResult. excludedKinds is sent unchanged, including when it
		/// is null or empty.
		/// </summary>
		public IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult> FixUserRoleIssuesBulk(int itemId, int[] accountIds, string[] excludedKinds, bool includeLicenses = false)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<IList<TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles.UserRoleBulkResult>, object>(EnviromentHelper.GetUri(@"esOrganizations/FixUserRoleIssuesBulk"), new
			{
				itemId,
				accountIds,
				excludedKinds,
				includeLicenses,
			}));

			// As with every call here, a failed response throws before Data is read.
			if (!response.IsSuccess)
				throw response.GetException();

			return response.Data;
		}
	}
}
