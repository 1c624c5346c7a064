/*
 * Wraps a set of `esOrganizations` server endpoints for user role templates and user role
 * assignment as typed C# calls. Each call follows the same path: pack the arguments into a request
 * body, POST it with `SendPostRequestAsync` to a URI built by `EnviromentHelper.GetUri`, then
 * either throw the exception from `GetException` when `IsSuccess` is false or return `Data`. Most
 * operations come as a pair: an async method that awaits the request, and a blocking method that
 * runs the same request through `AsyncHelpers.RunSync`. The methods keep no state of their own
 * between calls.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Client;

public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
	/// <summary>
	/// Sends the organization item, the account ids and the excluded kind names in one request, and
	/// returns the per-account result list that the endpoint produces.
	/// </summary>
	public async Task<System.Collections.Generic.IList<UserRoleBulkResult>> FixUserRoleIssuesBulkAsync(int itemId, int[] accountIds, string[] excludedKinds, bool includeLicenses = false)
	{
		// `includeLicenses` is always written into the body, so a caller that omits it still sends
		// an explicit false rather than leaving the field out.
		ApiResponse<System.Collections.Generic.IList<UserRoleBulkResult>> apiResponse = await SendPostRequestAsync<System.Collections.Generic.IList<UserRoleBulkResult>, object>(base.EnviromentHelper.GetUri("esOrganizations/FixUserRoleIssuesBulk"), new
		{
			itemId = itemId,
			accountIds = accountIds,
			excludedKinds = excludedKinds,
			includeLicenses = includeLicenses
		});
		// A failed response never returns partial data; the caller gets the exception built from
		// the response and `Data` is not read.
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Blocking form of `AssignUserRoleRecordOnlyAsync`; it sends the same `itemId`, `accountIds`
	/// and `userRoleId` fields to the same endpoint, so both forms must change together to keep
	/// their bodies identical.
	/// </summary>
	public System.Collections.Generic.IList<UserRoleBulkResult> AssignUserRoleRecordOnly(int itemId, int[] accountIds, int userRoleId)
	{
		// The request is created inside the delegate so that `RunSync` starts it and blocks the
		// calling thread until the `ApiResponse` is available.
		ApiResponse<System.Collections.Generic.IList<UserRoleBulkResult>> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { itemId = itemId, accountIds = accountIds, userRoleId = userRoleId };
			return SendPostRequestAsync<System.Collections.Generic.IList<UserRoleBulkResult>, object>(base.EnviromentHelper.GetUri("esOrganizations/AssignUserRoleRecordOnly"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Sends one `userRoleId` for every id in `accountIds` in a single POST, and returns the result
	/// list taken from the response.
	/// </summary>
	public async Task<System.Collections.Generic.IList<UserRoleBulkResult>> AssignUserRoleRecordOnlyAsync(int itemId, int[] accountIds, int userRoleId)
	{
		ApiResponse<System.Collections.Generic.IList<UserRoleBulkResult>> apiResponse = await SendPostRequestAsync<System.Collections.Generic.IList<UserRoleBulkResult>, object>(base.EnviromentHelper.GetUri("esOrganizations/AssignUserRoleRecordOnly"), new
		{
			itemId = itemId,
			accountIds = accountIds,
			userRoleId = userRoleId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Unlike most calls here, the body is the bare `userId` integer rather than an object with a
	/// named `userId` member; the endpoint receives whatever `SendPostRequestAsync` makes of a
	/// plain int.
	/// </summary>
	public UserRoleTemplate[] GetUserRoleTemplates(int userId)
	{
		ApiResponse<UserRoleTemplate[]> apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleTemplate[], object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplates"), userId));
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `GetUserRoleTemplates`, posting the same bare integer body and returning the
	/// template array from `Data`.
	/// </summary>
	public async Task<UserRoleTemplate[]> GetUserRoleTemplatesAsync(int userId)
	{
		ApiResponse<UserRoleTemplate[]> apiResponse = await SendPostRequestAsync<UserRoleTemplate[], object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplates"), userId);
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Fetches one template by pairing `userId` with `templateId` in a two-field body and blocking
	/// through `RunSync`.
	/// </summary>
	public UserRoleTemplate GetUserRoleTemplate(int userId, int templateId)
	{
		ApiResponse<UserRoleTemplate> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, templateId = templateId };
			return SendPostRequestAsync<UserRoleTemplate, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplate"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async counterpart of `GetUserRoleTemplate`, sending the same two fields to the same
	/// endpoint.
	/// </summary>
	public async Task<UserRoleTemplate> GetUserRoleTemplateAsync(int userId, int templateId)
	{
		ApiResponse<UserRoleTemplate> apiResponse = await SendPostRequestAsync<UserRoleTemplate, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplate"), new
		{
			userId = userId,
			templateId = templateId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Sends the whole `UserRoleDefinition` under the `template` member next to `userId`, and
	/// returns the integer the endpoint puts in `Data`.
	/// </summary>
	public int AddOrUpdateUserRoleTemplate(int userId, UserRoleDefinition template)
	{
		ApiResponse<int> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, template = template };
			return SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esOrganizations/AddOrUpdateUserRoleTemplate"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `AddOrUpdateUserRoleTemplate`; the result is the `int` from `Data`, returned
	/// only after the success check passes.
	/// </summary>
	public async Task<int> AddOrUpdateUserRoleTemplateAsync(int userId, UserRoleDefinition template)
	{
		ApiResponse<int> apiResponse = await SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esOrganizations/AddOrUpdateUserRoleTemplate"), new
		{
			userId = userId,
			template = template
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Uses the non-generic `SendPostRequestAsync` overload, so the response has no data to read;
	/// the method ends once `IsSuccess` is confirmed, or throws otherwise.
	/// </summary>
	public void RemoveUserRoleTemplate(int userId, int templateId)
	{
		ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/RemoveUserRoleTemplate"), new
		{
			userId = userId,
			templateId = templateId
		}));
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}

	/// <summary>
	/// Async removal; as in the blocking form, success is signalled only by the absence of an
	/// exception.
	/// </summary>
	public async Task RemoveUserRoleTemplateAsync(int userId, int templateId)
	{
		ApiResponse apiResponse = await SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/RemoveUserRoleTemplate"), new
		{
			userId = userId,
			templateId = templateId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}

	/// <summary>
	/// Sends all six apply options in one body, including both `allOrganizations` and
	/// `overwriteLocalChanges`, which are written as false when left at their defaults.
	/// </summary>
	public UserRoleTemplateApplyResult ApplyUserRoleTemplate(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false)
	{
		ApiResponse<UserRoleTemplateApplyResult> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, templateId = templateId, serviceLevelIds = serviceLevelIds, orgItemIds = orgItemIds, allOrganizations = allOrganizations, overwriteLocalChanges = overwriteLocalChanges };
			return SendPostRequestAsync<UserRoleTemplateApplyResult, object>(base.EnviromentHelper.GetUri("esOrganizations/ApplyUserRoleTemplate"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `ApplyUserRoleTemplate`; its anonymous object lists the same six members, so
	/// the two bodies stay identical.
	/// </summary>
	public async Task<UserRoleTemplateApplyResult> ApplyUserRoleTemplateAsync(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false)
	{
		ApiResponse<UserRoleTemplateApplyResult> apiResponse = await SendPostRequestAsync<UserRoleTemplateApplyResult, object>(base.EnviromentHelper.GetUri("esOrganizations/ApplyUserRoleTemplate"), new
		{
			userId = userId,
			templateId = templateId,
			serviceLevelIds = serviceLevelIds,
			orgItemIds = orgItemIds,
			allOrganizations = allOrganizations,
			overwriteLocalChanges = overwriteLocalChanges
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Same targeting fields as `ApplyUserRoleTemplate` (template, service level ids, org item ids,
	/// `allOrganizations`), but it sends no `overwriteLocalChanges` member. It returns the same
	/// `UserRoleTemplateApplyResult` type.
	/// </summary>
	public UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false)
	{
		ApiResponse<UserRoleTemplateApplyResult> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, templateId = templateId, serviceLevelIds = serviceLevelIds, orgItemIds = orgItemIds, allOrganizations = allOrganizations };
			return SendPostRequestAsync<UserRoleTemplateApplyResult, object>(base.EnviromentHelper.GetUri("esOrganizations/PreviewUserRoleTemplatePush"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of the preview call; like the blocking form, it sends five fields and no
	/// `overwriteLocalChanges`.
	/// </summary>
	public async Task<UserRoleTemplateApplyResult> PreviewUserRoleTemplatePushAsync(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false)
	{
		ApiResponse<UserRoleTemplateApplyResult> apiResponse = await SendPostRequestAsync<UserRoleTemplateApplyResult, object>(base.EnviromentHelper.GetUri("esOrganizations/PreviewUserRoleTemplatePush"), new
		{
			userId = userId,
			templateId = templateId,
			serviceLevelIds = serviceLevelIds,
			orgItemIds = orgItemIds,
			allOrganizations = allOrganizations
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Sends the apply options plus a `preview` flag and returns a `UserRoleTemplatePushStatus`
	/// rather than an apply result; all three booleans go out as false unless the caller sets them.
	/// </summary>
	public UserRoleTemplatePushStatus StartUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false)
	{
		ApiResponse<UserRoleTemplatePushStatus> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, templateId = templateId, serviceLevelIds = serviceLevelIds, orgItemIds = orgItemIds, allOrganizations = allOrganizations, overwriteLocalChanges = overwriteLocalChanges, preview = preview };
			return SendPostRequestAsync<UserRoleTemplatePushStatus, object>(base.EnviromentHelper.GetUri("esOrganizations/StartUserRoleTemplatePush"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async start of a push; its seven body members must match those of
	/// `StartUserRoleTemplatePush`.
	/// </summary>
	public async Task<UserRoleTemplatePushStatus> StartUserRoleTemplatePushAsync(int userId, int templateId, int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false)
	{
		ApiResponse<UserRoleTemplatePushStatus> apiResponse = await SendPostRequestAsync<UserRoleTemplatePushStatus, object>(base.EnviromentHelper.GetUri("esOrganizations/StartUserRoleTemplatePush"), new
		{
			userId = userId,
			templateId = templateId,
			serviceLevelIds = serviceLevelIds,
			orgItemIds = orgItemIds,
			allOrganizations = allOrganizations,
			overwriteLocalChanges = overwriteLocalChanges,
			preview = preview
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Looks up a push by its string `pushId`, which is passed through unchanged next to `userId`;
	/// a null `pushId` is sent as-is, with no check here.
	/// </summary>
	public UserRoleTemplatePushStatus GetUserRoleTemplatePushStatus(int userId, string pushId)
	{
		ApiResponse<UserRoleTemplatePushStatus> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { userId = userId, pushId = pushId };
			return SendPostRequestAsync<UserRoleTemplatePushStatus, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplatePushStatus"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of the push status lookup, with the same two-field body.
	/// </summary>
	public async Task<UserRoleTemplatePushStatus> GetUserRoleTemplatePushStatusAsync(int userId, string pushId)
	{
		ApiResponse<UserRoleTemplatePushStatus> apiResponse = await SendPostRequestAsync<UserRoleTemplatePushStatus, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplatePushStatus"), new
		{
			userId = userId,
			pushId = pushId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Like `GetUserRoleTemplates`, this call posts the bare `itemId` integer as the body instead
	/// of a named field.
	/// </summary>
	public UserRoleDefinition[] GetSelfServiceTemplatesForOrg(int itemId)
	{
		ApiResponse<UserRoleDefinition[]> apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleDefinition[], object>(base.EnviromentHelper.GetUri("esOrganizations/GetSelfServiceTemplatesForOrg"), itemId));
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `GetSelfServiceTemplatesForOrg`, returning the `UserRoleDefinition` array from
	/// `Data`.
	/// </summary>
	public async Task<UserRoleDefinition[]> GetSelfServiceTemplatesForOrgAsync(int itemId)
	{
		ApiResponse<UserRoleDefinition[]> apiResponse = await SendPostRequestAsync<UserRoleDefinition[], object>(base.EnviromentHelper.GetUri("esOrganizations/GetSelfServiceTemplatesForOrg"), itemId);
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Pairs the organization `itemId` with `templateId` and returns the
	/// `UserRoleTemplateResolveResult` from the response.
	/// </summary>
	public UserRoleTemplateResolveResult ResolveSelfServiceTemplateForOrg(int itemId, int templateId)
	{
		ApiResponse<UserRoleTemplateResolveResult> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { itemId = itemId, templateId = templateId };
			return SendPostRequestAsync<UserRoleTemplateResolveResult, object>(base.EnviromentHelper.GetUri("esOrganizations/ResolveSelfServiceTemplateForOrg"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `ResolveSelfServiceTemplateForOrg`, with the same two-field body.
	/// </summary>
	public async Task<UserRoleTemplateResolveResult> ResolveSelfServiceTemplateForOrgAsync(int itemId, int templateId)
	{
		ApiResponse<UserRoleTemplateResolveResult> apiResponse = await SendPostRequestAsync<UserRoleTemplateResolveResult, object>(base.EnviromentHelper.GetUri("esOrganizations/ResolveSelfServiceTemplateForOrg"), new
		{
			itemId = itemId,
			templateId = templateId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Identifies the role by `itemId` and `userRoleId`, not by a template id, and returns the
	/// comparison object from `Data`.
	/// </summary>
	public UserRoleTemplateComparison GetUserRoleTemplateComparison(int itemId, int userRoleId)
	{
		ApiResponse<UserRoleTemplateComparison> apiResponse = AsyncHelpers.RunSync(delegate
		{
			var data = new { itemId = itemId, userRoleId = userRoleId };
			return SendPostRequestAsync<UserRoleTemplateComparison, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateComparison"), data);
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// Async form of `GetUserRoleTemplateComparison`, sending the same `itemId` and `userRoleId`
	/// pair.
	/// </summary>
	public async Task<UserRoleTemplateComparison> GetUserRoleTemplateComparisonAsync(int itemId, int userRoleId)
	{
		ApiResponse<UserRoleTemplateComparison> apiResponse = await SendPostRequestAsync<UserRoleTemplateComparison, object>(base.EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateComparison"), new
		{
			itemId = itemId,
			userRoleId = userRoleId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
		return apiResponse.Data;
	}

	/// <summary>
	/// A void call: it posts the `itemId` and `userRoleId` pair with the non-generic overload and
	/// reports failure only by throwing.
	/// </summary>
	public void DetachUserRoleFromTemplate(int itemId, int userRoleId)
	{
		ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/DetachUserRoleFromTemplate"), new
		{
			itemId = itemId,
			userRoleId = userRoleId
		}));
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}

	/// <summary>
	/// Async form of `DetachUserRoleFromTemplate`; it completes without a value once the success
	/// check passes.
	/// </summary>
	public async Task DetachUserRoleFromTemplateAsync(int itemId, int userRoleId)
	{
		ApiResponse apiResponse = await SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/DetachUserRoleFromTemplate"), new
		{
			itemId = itemId,
			userRoleId = userRoleId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}

	/// <summary>
	/// Sends the role (`itemId`, `userRoleId`) together with the `templateId` in one body, and
	/// returns nothing on success.
	/// </summary>
	public void AdoptUserRoleTemplate(int itemId, int userRoleId, int templateId)
	{
		ApiResponse apiResponse = AsyncHelpers.RunSync(() => SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/AdoptUserRoleTemplate"), new
		{
			itemId = itemId,
			userRoleId = userRoleId,
			templateId = templateId
		}));
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}

	/// <summary>
	/// Async form of `AdoptUserRoleTemplate`, with the same three-field body and the same
	/// throw-on-failure rule.
	/// </summary>
	public async Task AdoptUserRoleTemplateAsync(int itemId, int userRoleId, int templateId)
	{
		ApiResponse apiResponse = await SendPostRequestAsync(base.EnviromentHelper.GetUri("esOrganizations/AdoptUserRoleTemplate"), new
		{
			itemId = itemId,
			userRoleId = userRoleId,
			templateId = templateId
		});
		if (!apiResponse.IsSuccess)
		{
			throw apiResponse.GetException();
		}
	}
}
