/*
 * Wraps server operations for signature groups, directory import, Exchange archives, ACL checks,
 * licence checks and administrator lookups as typed HTTP POST calls. Most operations come as a
 * blocking method plus an Async twin that post the same body to the same esOrganizations route, so
 * a change to one should be mirrored in the other. Each call goes through the inherited
 * SendPostRequestAsync and receives a response object. On failure the method throws the exception
 * that response builds; on success it returns the response's Data, or nothing when the non-generic
 * overload is used. The methods here keep no state of their own, so the order of operations is up
 * to the caller and the server.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.ACL;
using TalleRex.Providers.Base.HostedSolution.Import;

namespace TalleRex.EnterpriseServer.Client
{
public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
	/// <summary>
	/// Sends the bare groupId as the whole request body instead of wrapping it in a named field.
	/// The second type argument, object, is what lets one helper accept either a plain value or an
	/// anonymous object as the body.
	/// </summary>
	public async Task<EmailSignatureGroup> GetSignatureGroupAsync(int groupId)
	{
		var response = await SendPostRequestAsync<EmailSignatureGroup, object>(EnviromentHelper.GetUri("esOrganizations/GetSignatureGroup"), groupId);
	    // Success is checked before Data is read, so a failed call never hands back a default or
	    // partial value. Inside an async method the thrown exception faults the returned task and
	    // surfaces when the caller awaits it.
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public int CreateSignatureGroup(EmailSignatureGroup group)
	{
		// RunSync wraps the async post so this method can return the int directly. The route and
		// body are identical to CreateSignatureGroupAsync, so both give the same result for the
		// same group.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateSignatureGroup"), group));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<int> CreateSignatureGroupAsync(EmailSignatureGroup group)
	{
		// Awaits the same post as the blocking version and returns the int from Data once the
		// success check passes.
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateSignatureGroup"), group);
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public void UpdateSignatureGroup(EmailSignatureGroup group)
	{
		// Uses the non-generic overload, so the response carries no typed result. Only IsSuccess
		// is checked and nothing is returned.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateSignatureGroup"), group));
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task UpdateSignatureGroupAsync(EmailSignatureGroup group)
	{
		// Same route and body as UpdateSignatureGroup. A failure surfaces as an exception when the
		// returned task is awaited.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/UpdateSignatureGroup"), group);
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public void DeleteSignatureGroup(int groupId)
	{
		// Like GetSignatureGroupAsync, this posts groupId as the bare body. The non-generic
		// overload means success or failure is the only outcome.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteSignatureGroup"), groupId));
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task DeleteSignatureGroupAsync(int groupId)
	{
		// Async twin of the delete. It posts the same bare groupId to the same route.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteSignatureGroup"), groupId);
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public DirectoryEntryForImport[] GetOrgDirectoryEntriesForImport(int itemId, int locationId, DirectoryEntryForImportFilter filter)
	{
		// The property names of the anonymous object (itemId, locationId, filter) name the fields
		// that are posted. Renaming one changes what the server receives, so keep them identical
		// in the Async twin.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DirectoryEntryForImport[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrgDirectoryEntriesForImport"), new
		{
			itemId = itemId, 
			locationId = locationId, 
			filter = filter
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<DirectoryEntryForImport[]> GetOrgDirectoryEntriesForImportAsync(int itemId, int locationId, DirectoryEntryForImportFilter filter)
	{
		// Builds the same three-field body as the blocking version. Only the await differs.
		var response = await SendPostRequestAsync<DirectoryEntryForImport[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrgDirectoryEntriesForImport"), new
		{
			itemId = itemId, 
			locationId = locationId, 
			filter = filter
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public DirectoryEntryForImport[] GetAllDirectoryEntriesForImport(int itemId, DirectoryEntryForImportFilter filter)
	{
		// Uses the same route family as GetOrgDirectoryEntriesForImport but leaves out locationId,
		// so the body carries only itemId and filter.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DirectoryEntryForImport[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllDirectoryEntriesForImport"), new
		{
			itemId = itemId, 
			filter = filter
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<DirectoryEntryForImport[]> GetAllDirectoryEntriesForImportAsync(int itemId, DirectoryEntryForImportFilter filter)
	{
		// Async twin of the blocking call. It sends the same two-field body and returns the array
		// from Data after the success check.
		var response = await SendPostRequestAsync<DirectoryEntryForImport[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllDirectoryEntriesForImport"), new
		{
			itemId = itemId, 
			filter = filter
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public int ImportDirectoryEntries(int itemId, DirectoryEntryForImport[] entries, int locationId, int serviceLevelId)
	{
		// Posts the whole entries array together with the item, location and service level in a
		// single body. The int result is read from Data only after the success check.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ImportDirectoryEntries"), new
		{
			itemId = itemId, 
			entries = entries, 
			locationId = locationId, 
			serviceLevelId = serviceLevelId
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<int> ImportDirectoryEntriesAsync(int itemId, DirectoryEntryForImport[] entries, int locationId, int serviceLevelId)
	{
		// Carries the same four fields under the same names as ImportDirectoryEntries. The two
		// must stay in step if the server contract changes.
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ImportDirectoryEntries"), new
		{
			itemId = itemId, 
			entries = entries, 
			locationId = locationId, 
			serviceLevelId = serviceLevelId
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public ExchangeAccountArchive[] GetExchangeAccountArchives(int itemId, int accountId)
	{
		// Posts itemId and accountId as named fields and returns the archive array from Data.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccountArchive[], object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountArchives"), new
		{
			itemId = itemId, 
			accountId = accountId
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<ExchangeAccountArchive[]> GetExchangeAccountArchivesAsync(int itemId, int accountId)
	{
		// Async twin that sends the same itemId and accountId body.
		var response = await SendPostRequestAsync<ExchangeAccountArchive[], object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountArchives"), new
		{
			itemId = itemId, 
			accountId = accountId
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public ExchangeAccountArchive GetExchangeAccountArchivesById(int accountId, int archiveId)
	{
		// Takes accountId first and archiveId second, with no itemId, unlike
		// GetExchangeAccountArchives. Callers that pass arguments by position must keep this
		// order.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccountArchive, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountArchivesById"), new
		{
			accountId = accountId, 
			archiveId = archiveId
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<ExchangeAccountArchive> GetExchangeAccountArchivesByIdAsync(int accountId, int archiveId)
	{
		// Sends the same accountId and archiveId body as the blocking version.
		var response = await SendPostRequestAsync<ExchangeAccountArchive, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountArchivesById"), new
		{
			accountId = accountId, 
			archiveId = archiveId
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public ArchiveWizardOrg[] GetOrgsWithArchiving(int storageSpaceId, string filter, string sort)
	{
		// filter and sort are posted exactly as given, beside storageSpaceId. Nothing on the
		// client side checks or reshapes them.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ArchiveWizardOrg[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrgsWithArchiving"), new
		{
			storageSpaceId = storageSpaceId, 
			filter = filter, 
			sort = sort
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<ArchiveWizardOrg[]> GetOrgsWithArchivingAsync(int storageSpaceId, string filter, string sort)
	{
		// Async twin that sends the same three named fields.
		var response = await SendPostRequestAsync<ArchiveWizardOrg[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrgsWithArchiving"), new
		{
			storageSpaceId = storageSpaceId, 
			filter = filter, 
			sort = sort
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	/// <summary>
	/// Posts through the non-generic overload, which has no result type. The call
	/// returns only success or failure.
	/// </summary>
	public void CreateNewArchiveFolders(int spaceId, int[] orgIds)
	{
		// The body pairs one space id with an array of org ids, so a single request covers several
		// organisations.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CreateNewArchiveFolders"), new
		{
			spaceId = spaceId, 
			orgIds = orgIds
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task CreateNewArchiveFoldersAsync(int spaceId, int[] orgIds)
	{
		// Same route and body shape as the blocking call. Failure surfaces as an exception on
		// await.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CreateNewArchiveFolders"), new
		{
			spaceId = spaceId, 
			orgIds = orgIds
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public void RewriteArchiveFolderPaths(int spaceId, int[] orgIds)
	{
		// Has the same body shape as CreateNewArchiveFolders: a space id plus an org id array,
		// sent unchanged. Only the route differs.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RewriteArchiveFolderPaths"), new
		{
			spaceId = spaceId, 
			orgIds = orgIds
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task RewriteArchiveFolderPathsAsync(int spaceId, int[] orgIds)
	{
		// Async twin of RewriteArchiveFolderPaths that posts the same two fields.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RewriteArchiveFolderPaths"), new
		{
			spaceId = spaceId, 
			orgIds = orgIds
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public AclTestResult[] CheckServiceAclIssues(int serviceId)
	{
		// Posts serviceId as the bare body and returns an array of results. CheckAclIssues, by
		// contrast, returns a single result for one item.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AclTestResult[], object>(EnviromentHelper.GetUri("esOrganizations/CheckServiceAclIssues"), serviceId));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<AclTestResult[]> CheckServiceAclIssuesAsync(int serviceId)
	{
		// Async twin that sends the same bare serviceId.
		var response = await SendPostRequestAsync<AclTestResult[], object>(EnviromentHelper.GetUri("esOrganizations/CheckServiceAclIssues"), serviceId);
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public void FixServiceAclIssue(int serviceId, string ouPath)
	{
		// ouPath travels as a string field beside serviceId. Nothing here checks it before
		// sending.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/FixServiceAclIssue"), new
		{
			serviceId = serviceId, 
			ouPath = ouPath
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task FixServiceAclIssueAsync(int serviceId, string ouPath)
	{
		// Sends the same serviceId and ouPath body as the blocking version.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/FixServiceAclIssue"), new
		{
			serviceId = serviceId, 
			ouPath = ouPath
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public AclTestResult CheckAclIssues(int itemId)
	{
		// Posts itemId as the bare body and returns one AclTestResult from Data.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AclTestResult, object>(EnviromentHelper.GetUri("esOrganizations/CheckAclIssues"), itemId));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<AclTestResult> CheckAclIssuesAsync(int itemId)
	{
		// Async twin that sends the same bare itemId.
		var response = await SendPostRequestAsync<AclTestResult, object>(EnviromentHelper.GetUri("esOrganizations/CheckAclIssues"), itemId);
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public void FixAclIssues(int itemId)
	{
		// Posts itemId as the bare body through the non-generic overload. Success is the only
		// signal returned.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/FixAclIssues"), itemId));
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public async Task FixAclIssuesAsync(int itemId)
	{
		// Async twin of FixAclIssues that posts to the same route with the same body.
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/FixAclIssues"), itemId);
		if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
	}
	public bool CheckIfLicenseWithEMSResourceGroupExistForAccount(int itemId, int accountId)
	{
		// The bool is read from Data only after the success check. A failed request throws instead
		// of returning false, so a false result comes from a successful response.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckIfLicenseWithEMSResourceGroupExistForAccount"), new
		{
			itemId = itemId, 
			accountId = accountId
		}));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<bool> CheckIfLicenseWithEMSResourceGroupExistForAccountAsync(int itemId, int accountId)
	{
		// Sends the same itemId and accountId body as the blocking version.
		var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckIfLicenseWithEMSResourceGroupExistForAccount"), new
		{
			itemId = itemId, 
			accountId = accountId
		});
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public ExchangeAccount[] GetOrganizationGlobalAdministratorUsers(int itemId)
	{
		// Posts itemId as the bare body and returns the account array from Data.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGlobalAdministratorUsers"), itemId));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public async Task<ExchangeAccount[]> GetOrganizationGlobalAdministratorUsersAsync(int itemId)
	{
		// Async twin that sends the same bare itemId.
		var response = await SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationGlobalAdministratorUsers"), itemId);
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
	public Organization[] GetOrganizationsWithO365Settings(int userId)
	{
		// Posts userId as the bare body. RunSync wraps the post, and the organisation array in
		// Data is returned once the success check passes.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationsWithO365Settings"), userId));
	    if (!response.IsSuccess)
	    {
	        throw response.GetException();
	    }
		return response.Data;
	}
}
}
