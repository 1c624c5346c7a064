/*
 * These are client-side calls for querying organization users and reading their settings on the
 * enterprise server. Each method builds a request body from its arguments and posts it, with
 * credentials, to a path under esOrganizations that EnviromentHelper.GetUri resolves. The
 * inherited ServiceProxy.SendPostRequestAsync sends the request. A failed result is turned into a
 * thrown exception, and a successful one hands back its Data. Most operations come as a blocking
 * method and an async method that send the same path and the same body. The blocking form runs the
 * identical request through AsyncHelpers.RunSync.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : ServiceProxy
	{
		/// <summary>
		/// Posts the filter, sort, paging and location arguments together with the fields array and
		/// the expandManager flag, and returns the server's paged projection object. Nothing is
		/// validated or defaulted on this side, so null strings or arrays are sent as they are.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUserProjectionsPaged> GetOrganizationUserProjectionsPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, string[] fields, bool expandManager)
		{
			// The property names on the left of the anonymous object are the field names the
			// endpoint receives. They must stay exactly as written even if a method parameter is
			// renamed.
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserProjectionsPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserProjectionsPaged"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId,
				fields = fields,
				expandManager = expandManager
			}, withCredentials: true);
			// The caller never sees a failed result object. Whatever GetException builds from the
			// result is thrown here, so the return below is reached only on success.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			// Data is returned as received, with no null or emptiness check on this side.
			return result.Data;
		}

		/// <summary>
		/// This is the blocking form of the criteria query. It hands a lambda to
		/// AsyncHelpers.RunSync, which returns the finished result rather than a task, so the
		/// method returns only after the request is done.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUserSummariesPaged GetOrganizationUserSummariesByCriteria(int itemId, int organizationLocationId, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, int startRow, int maximumRows)
		{
			// A lambda is passed rather than a started task, so RunSync is the one that starts the
			// request. The body matches the async twin field for field.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserSummariesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByCriteria"), new
			{
				itemId = itemId,
				organizationLocationId = organizationLocationId,
				criteria = criteria,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true));
			// Failure handling is the same as in the async methods: the exception from the result
			// is thrown, not wrapped or logged.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUserSummariesByCriteria. If the path or the
		/// body fields change, both methods must change together, or the two forms will query
		/// differently.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUserSummariesPaged> GetOrganizationUserSummariesByCriteriaAsync(int itemId, int organizationLocationId, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, int startRow, int maximumRows)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserSummariesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesByCriteria"), new
			{
				itemId = itemId,
				organizationLocationId = organizationLocationId,
				criteria = criteria,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Searches across several organizations at once. It sends an array of organization item
		/// ids in place of a single itemId, and it has no location parameter, so only the criteria
		/// and the row window narrow the result.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUserSummariesPaged GetOrganizationUserSummariesAcrossOrgs(int[] orgItemIds, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, int startRow, int maximumRows)
		{
			// The payload here has four fields. orgItemIds is sent as a plain array, and a null or
			// empty array is passed through unchanged.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserSummariesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesAcrossOrgs"), new
			{
				orgItemIds = orgItemIds,
				criteria = criteria,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUserSummariesAcrossOrgs, with the same path and
		/// the same four fields.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUserSummariesPaged> GetOrganizationUserSummariesAcrossOrgsAsync(int[] orgItemIds, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, int startRow, int maximumRows)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserSummariesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesAcrossOrgs"), new
			{
				orgItemIds = orgItemIds,
				criteria = criteria,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// The caller chooses extra data through the include array, and the server's reply is read
		/// as OrganizationUserIncludesPaged. That is a different type from the one the criteria
		/// queries return, even though the paths share a name stem.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUserIncludesPaged GetOrganizationUserSummariesWithIncludes(int itemId, int organizationLocationId, string[] include, int startRow, int maximumRows)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserIncludesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesWithIncludes"), new
			{
				itemId = itemId,
				organizationLocationId = organizationLocationId,
				include = include,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUserSummariesWithIncludes. Both forms must keep
		/// the same path and the same return type.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUserIncludesPaged> GetOrganizationUserSummariesWithIncludesAsync(int itemId, int organizationLocationId, string[] include, int startRow, int maximumRows)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUserIncludesPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummariesWithIncludes"), new
			{
				itemId = itemId,
				organizationLocationId = organizationLocationId,
				include = include,
				startRow = startRow,
				maximumRows = maximumRows
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Paging here uses a cursor string and a pageSize, not startRow and maximumRows, so offset
		/// arithmetic from the other queries does not carry over. Sort is a single string, and
		/// fields and include are sent side by side.
		/// </summary>
		public Providers.Base.HostedSolution.UserSearchResult SearchUsers(int[] orgItemIds, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, string[] fields, string[] include, string sort, string cursor, int pageSize)
		{
			// All seven arguments are sent under their own names. A null cursor or a null sort is
			// transmitted as null, not omitted.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.UserSearchResult, object>(EnviromentHelper.GetUri("esOrganizations/SearchUsers"), new
			{
				orgItemIds = orgItemIds,
				criteria = criteria,
				fields = fields,
				include = include,
				sort = sort,
				cursor = cursor,
				pageSize = pageSize
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of SearchUsers, with an identical seven-field body.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.UserSearchResult> SearchUsersAsync(int[] orgItemIds, Providers.Base.HostedSolution.UserAdvancedCriteria criteria, string[] fields, string[] include, string sort, string cursor, int pageSize)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.UserSearchResult, object>(EnviromentHelper.GetUri("esOrganizations/SearchUsers"), new
			{
				orgItemIds = orgItemIds,
				criteria = criteria,
				fields = fields,
				include = include,
				sort = sort,
				cursor = cursor,
				pageSize = pageSize
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Takes no arguments but still posts a request body, an anonymous object with no
		/// properties. The server's reply is read as an array of UserFieldInfo.
		/// </summary>
		public Providers.Base.HostedSolution.UserFieldInfo[] GetUserFieldCatalog()
		{
			// The empty anonymous object keeps the call shape the same as the other endpoints,
			// which all post a body object.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.UserFieldInfo[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserFieldCatalog"), new
			{
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetUserFieldCatalog, with the same empty body.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.UserFieldInfo[]> GetUserFieldCatalogAsync()
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.UserFieldInfo[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserFieldCatalog"), new
			{
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// This query carries the widest filter set in the class. It has both an integer userStatus
		/// and a string userStatusParam, plus job title, department, an explicit list of users and
		/// an include list. All thirteen are sent whether or not they are set.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPagedUnified(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam, string jobTitle, string department, string[] include)
		{
			// Every argument is copied into the body by name. Dropping one here but not in the
			// async twin would make the two forms return different pages for the same input.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedUnified"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId,
				userStatus = userStatus,
				organizationUsers = organizationUsers,
				userStatusParam = userStatusParam,
				jobTitle = jobTitle,
				department = department,
				include = include
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUsersPagedUnified, and it needs the same
		/// thirteen fields.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUsersPaged> GetOrganizationUsersPagedUnifiedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam, string jobTitle, string department, string[] include)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedUnified"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId,
				userStatus = userStatus,
				organizationUsers = organizationUsers,
				userStatusParam = userStatusParam,
				jobTitle = jobTitle,
				department = department,
				include = include
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Looks up a display name from an organization item id and an account id. The reply is
		/// read as a plain string.
		/// </summary>
		public string GetExchangeAccountDisplayName(int orgItemId, int accountId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountDisplayName"), new
			{
				orgItemId = orgItemId,
				accountId = accountId
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetExchangeAccountDisplayName.
		/// </summary>
		public async Task<string> GetExchangeAccountDisplayNameAsync(int orgItemId, int accountId)
		{
			var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetExchangeAccountDisplayName"), new
			{
				orgItemId = orgItemId,
				accountId = accountId
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Returns the server's accounts for one organization item as an array of ExchangeAccount.
		/// </summary>
		public Providers.Base.HostedSolution.ExchangeAccount[] GetAllOrganizationAccounts(int orgItemId)
		{
			// The body is the bare integer, not an object with a named orgItemId property. The
			// endpoint therefore receives an unnamed value, unlike the endpoints that take
			// anonymous objects.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizationAccounts"), orgItemId, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetAllOrganizationAccounts, and it also posts the bare
		/// integer.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.ExchangeAccount[]> GetAllOrganizationAccountsAsync(int orgItemId)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.ExchangeAccount[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrganizationAccounts"), orgItemId, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Takes the same first nine arguments as the unified query but leaves out userStatusParam,
		/// jobTitle, department and include. The reply is still read as OrganizationUsersPaged.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfo(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedWithOneDriveInfo"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId,
				userStatus = userStatus,
				organizationUsers = organizationUsers
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUsersPagedWithOneDriveInfo, with the same nine
		/// fields.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUsersPaged> GetOrganizationUsersPagedWithOneDriveInfoAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId, int userStatus, string[] organizationUsers)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedWithOneDriveInfo"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId,
				userStatus = userStatus,
				organizationUsers = organizationUsers
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// A narrower variant with seven arguments. It sends no userStatus and no user list, so
		/// only the filter, sort, row window and location shape the result.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUsersPaged GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUsersPaged> GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumberAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int organizationLocationId)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber"), new
			{
				itemId = itemId,
				filterColumn = filterColumn,
				filterValue = filterValue,
				sortColumn = sortColumn,
				startRow = startRow,
				maximumRows = maximumRows,
				organizationLocationId = organizationLocationId
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Returns the server's reply as a raw byte array and does not interpret it on this side.
		/// </summary>
		public byte[] GetUsersListFile(int itemId)
		{
			// As in GetAllOrganizationAccounts, itemId is posted as a bare integer rather than a
			// named field.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetUsersListFile"), itemId, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetUsersListFile, and it also posts the bare itemId.
		/// </summary>
		public async Task<byte[]> GetUsersListFileAsync(int itemId)
		{
			var result = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esOrganizations/GetUsersListFile"), itemId, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Returns nothing. It uses the non-generic SendPostRequestAsync, so the result carries
		/// only success or failure, and directory and file are sent as plain strings.
		/// </summary>
		public void GenerateUsersListReport(int itemId, int packageId, string directory, string file)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/GenerateUsersListReport"), new
			{
				itemId = itemId,
				packageId = packageId,
				directory = directory,
				file = file
			}, withCredentials: true));
			// Because there is no Data to return, this check is the only way a server-side failure
			// reaches the caller.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
		}
		
		/// <summary>
		/// This is the async twin of GenerateUsersListReport, with the same four-field body and the
		/// same throw-on-failure behavior.
		/// </summary>
		public async Task GenerateUsersListReportAsync(int itemId, int packageId, string directory, string file)
		{
			var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/GenerateUsersListReport"), new
			{
				itemId = itemId,
				packageId = packageId,
				directory = directory,
				file = file
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
		}

		/// <summary>
		/// Reads one account's settings as an OrganizationUser, addressed by the organization item
		/// id and the account id.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUser GetUserGeneralSettings(int itemId, int accountId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetUserGeneralSettings"), new
			{
				itemId = itemId,
				accountId = accountId
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		public async Task<Providers.Base.HostedSolution.OrganizationUser> GetUserGeneralSettingsAsync(int itemId, int accountId)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUser, object>(EnviromentHelper.GetUri("esOrganizations/GetUserGeneralSettings"), new
			{
				itemId = itemId,
				accountId = accountId
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}

		/// <summary>
		/// Fetches several accounts in one request by sending the whole accountIds array, not one
		/// call per id. The reply is read as an array of OrganizationUser.
		/// </summary>
		public Providers.Base.HostedSolution.OrganizationUser[] GetUsersGeneralSettings(int itemId, int[] accountIds)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUser[], object>(EnviromentHelper.GetUri("esOrganizations/GetUsersGeneralSettings"), new
			{
				itemId = itemId,
				accountIds = accountIds
			}, withCredentials: true));
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
		
		/// <summary>
		/// This is the async twin of GetUsersGeneralSettings, and it sends the same itemId and
		/// accountIds pair.
		/// </summary>
		public async Task<Providers.Base.HostedSolution.OrganizationUser[]> GetUsersGeneralSettingsAsync(int itemId, int[] accountIds)
		{
			var result = await SendPostRequestAsync<Providers.Base.HostedSolution.OrganizationUser[], object>(EnviromentHelper.GetUri("esOrganizations/GetUsersGeneralSettings"), new
			{
				itemId = itemId,
				accountIds = accountIds
			}, withCredentials: true);
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			
			return result.Data;
		}
	}
}
