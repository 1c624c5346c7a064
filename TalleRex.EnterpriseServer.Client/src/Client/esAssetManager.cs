/*
 * Gives callers typed, blocking and awaitable access to asset-manager operations on a remote
 * service. Every public method posts one payload to a path built by EnviromentHelper.GetUri from
 * "esAssetManager/" plus the operation name, then turns the reply into a return value or an
 * exception. Operations come in pairs that share path, payload and check; the blocking half wraps
 * the same SendPostRequestAsync call in AsyncHelpers.RunSync. A reply whose IsSuccess is false is
 * never returned: the exception from GetException is thrown, otherwise Data is handed back
 * unchanged. The class keeps no state of its own between calls.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// SendPostRequestAsync is not declared here and is called without qualification, so it comes
	/// from the ServiceProxy base chain. Value-returning methods use its generic form and read
	/// Data; void methods use the non-generic form and check only IsSuccess. Payloads take three
	/// shapes: a single argument posted as is, an empty anonymous object when there are no
	/// parameters, or an anonymous object whose member names are inferred from the parameter names
	/// when there are several.
	/// </summary>
	public class esAssetManager : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// Posts the category object itself as the body and returns the int found in Data of a
		/// successful reply. The second type argument, object, is the declared payload type, so the
		/// category is passed through as object.
		/// </summary>
		public int AddCategory(AssetManagerCategory category)
		{
			// RunSync receives a lambda rather than an already started task, so
			// SendPostRequestAsync runs only when RunSync invokes it. The type argument names the
			// response type this blocking call gets back.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddCategory"), category));
			// The success check comes before Data is read, so the Data of a failed reply is never
			// returned to the caller.
			if (!(response.IsSuccess))
			{
				// Throwing the object returned by GetException ends the method here. The exception
				// type the caller sees is chosen by the response, not by this class.
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Same request as AddCategory, but awaited. Because the method is async, an exception
		/// thrown on failure is stored in the returned Task and surfaces when the caller awaits it,
		/// not at the moment of the call.
		/// </summary>
		public async System.Threading.Tasks.Task<int> AddCategoryAsync(AssetManagerCategory category)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddCategory"), category);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Mirrors AddCategory for sections: the section object is the whole body, and the int in
		/// Data is the result.
		/// </summary>
		public int AddSection(AssetManagerSection section)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddSection"), section));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<int> AddSectionAsync(AssetManagerSection section)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddSection"), section);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Deletion posts the bare integer as the body. For example, DeleteCategory(7) posts 7
		/// itself rather than an object wrapping it. Nothing is returned, so the only sign of
		/// success is that no exception is raised.
		/// </summary>
		public void DeleteCategory(System.Int32 id)
		{
			// The non-generic request and the non-generic ApiResponse are used here because no
			// result value is expected. Only IsSuccess and GetException are consulted.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteCategory"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		/// <summary>
		/// Awaitable twin of DeleteCategory. A failed deletion can only be observed by awaiting the
		/// returned Task, because the failure is raised inside it.
		/// </summary>
		public async System.Threading.Tasks.Task DeleteCategoryAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteCategory"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Same contract as DeleteCategory, aimed at the section endpoint: a bare id goes in, no
		/// value comes out, and an unsuccessful reply becomes an exception.
		/// </summary>
		public void DeleteSection(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteSection"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task DeleteSectionAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteSection"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Parameterless reads post new { }, an anonymous object with no members, so a body object
		/// is still supplied even though there is nothing to send.
		/// </summary>
		public AssetManagerCategory[] GetCategories()
		{
			// The array in Data is returned as received, with no copy or filtering here. If a
			// successful reply carries a null array, the caller gets null rather than an empty
			// array.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerCategory[]>>(() => SendPostRequestAsync<AssetManagerCategory[], object>(EnviromentHelper.GetUri("esAssetManager/GetCategories"), new { }));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerCategory[]> GetCategoriesAsync()
		{
			var response = await SendPostRequestAsync<AssetManagerCategory[], object>(EnviromentHelper.GetUri("esAssetManager/GetCategories"), new { });
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// The nullable section id is posted directly as the body. GetCategoriesForTable(3) posts
		/// 3, and GetCategoriesForTable(null) posts a null payload; what null selects is decided by
		/// the endpoint.
		/// </summary>
		public AssetManagerCategoryForTable[] GetCategoriesForTable(System.Int32? sectionId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerCategoryForTable[]>>(() => SendPostRequestAsync<AssetManagerCategoryForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetCategoriesForTable"), sectionId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form with the same nullable payload. Passing null does not skip the request
		/// locally; the call is still made.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerCategoryForTable[]> GetCategoriesForTableAsync(System.Int32? sectionId)
		{
			var response = await SendPostRequestAsync<AssetManagerCategoryForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetCategoriesForTable"), sectionId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Reads sections from an empty-body request. GetSectionsForTable uses the same empty
		/// payload but a different endpoint and element type, so the two arrays are not
		/// interchangeable.
		/// </summary>
		public AssetManagerSection[] GetSections()
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerSection[]>>(() => SendPostRequestAsync<AssetManagerSection[], object>(EnviromentHelper.GetUri("esAssetManager/GetSections"), new { }));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerSection[]> GetSectionsAsync()
		{
			var response = await SendPostRequestAsync<AssetManagerSection[], object>(EnviromentHelper.GetUri("esAssetManager/GetSections"), new { });
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Returns AssetManagerSectionForTable rows from the GetSectionsForTable endpoint. Unlike
		/// the category and asset-type table reads, this one takes no filter argument.
		/// </summary>
		public AssetManagerSectionForTable[] GetSectionsForTable()
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerSectionForTable[]>>(() => SendPostRequestAsync<AssetManagerSectionForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetSectionsForTable"), new { }));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form of GetSectionsForTable. It returns Data only after the success check and
		/// otherwise raises the reply's exception through the Task.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerSectionForTable[]> GetSectionsForTableAsync()
		{
			var response = await SendPostRequestAsync<AssetManagerSectionForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetSectionsForTable"), new { });
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Updates post the whole category object and return nothing. Values the endpoint may
		/// change are not read back into the caller's instance by this code.
		/// </summary>
		public void UpdateCategory(AssetManagerCategory category)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateCategory"), category));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		/// <summary>
		/// Awaitable update. The caller's category object is only passed in, never modified, and
		/// completion of the Task without an exception is the only confirmation.
		/// </summary>
		public async System.Threading.Tasks.Task UpdateCategoryAsync(AssetManagerCategory category)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateCategory"), category);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Section counterpart of UpdateCategory, with the same void contract of raising an
		/// exception on failure.
		/// </summary>
		public void UpdateSection(AssetManagerSection section)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateSection"), section));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task UpdateSectionAsync(AssetManagerSection section)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateSection"), section);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Single-item reads post the bare id and return Data typed as one AssetManagerCategory. A
		/// successful reply with null Data is returned as null, not turned into an exception.
		/// </summary>
		public AssetManagerCategory GetCategory(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerCategory>>(() => SendPostRequestAsync<AssetManagerCategory, object>(EnviromentHelper.GetUri("esAssetManager/GetCategory"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable single-category read. As with the blocking form, the id is the entire body,
		/// and no local check runs on its value, including zero or negative ids.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerCategory> GetCategoryAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync<AssetManagerCategory, object>(EnviromentHelper.GetUri("esAssetManager/GetCategory"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Same single-item pattern for sections: the id is posted bare, and Data is returned as
		/// one AssetManagerSection or null.
		/// </summary>
		public AssetManagerSection GetSection(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerSection>>(() => SendPostRequestAsync<AssetManagerSection, object>(EnviromentHelper.GetUri("esAssetManager/GetSection"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerSection> GetSectionAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync<AssetManagerSection, object>(EnviromentHelper.GetUri("esAssetManager/GetSection"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Lists asset types with an empty-body request. The array comes straight from Data.
		/// </summary>
		public AssetManagerAssetType[] GetAssetTypes()
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetType[]>>(() => SendPostRequestAsync<AssetManagerAssetType[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypes"), new { }));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAssetType[]> GetAssetTypesAsync()
		{
			var response = await SendPostRequestAsync<AssetManagerAssetType[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypes"), new { });
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Takes a nullable category id and posts it as the body, just as GetCategoriesForTable
		/// posts a nullable section id, so null is forwarded rather than handled here.
		/// </summary>
		public AssetManagerAssetTypeForTable[] GetAssetTypesForTable(System.Int32? categoryId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetTypeForTable[]>>(() => SendPostRequestAsync<AssetManagerAssetTypeForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypesForTable"), categoryId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable table read. The filter is sent exactly as given, and the array in Data is
		/// returned without post-processing.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerAssetTypeForTable[]> GetAssetTypesForTableAsync(System.Int32? categoryId)
		{
			var response = await SendPostRequestAsync<AssetManagerAssetTypeForTable[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypesForTable"), categoryId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the bare asset-type id and returns one AssetManagerAssetType from Data.
		/// </summary>
		public AssetManagerAssetType GetAssetType(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetType>>(() => SendPostRequestAsync<AssetManagerAssetType, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetType"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAssetType> GetAssetTypeAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync<AssetManagerAssetType, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetType"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// The id here selects a single property of an asset type rather than an asset type. The
		/// body is the bare integer, and the result is one AssetManagerAssetTypeProperty.
		/// </summary>
		public AssetManagerAssetTypeProperty GetAssetTypeProperty(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetTypeProperty>>(() => SendPostRequestAsync<AssetManagerAssetTypeProperty, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypeProperty"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAssetTypeProperty> GetAssetTypePropertyAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync<AssetManagerAssetTypeProperty, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetTypeProperty"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// The parameter is named asset but holds an AssetManagerAssetType. Since single values are
		/// posted directly, the parameter name is not part of the payload, and renaming it changes
		/// nothing that is sent.
		/// </summary>
		public int AddAssetType(AssetManagerAssetType asset)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddAssetType"), asset));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form. It returns the int in Data after the same success check as AddAssetType.
		/// </summary>
		public async System.Threading.Tasks.Task<int> AddAssetTypeAsync(AssetManagerAssetType asset)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddAssetType"), asset);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the full asset-type object for update and expects no result value.
		/// </summary>
		public void UpdateAssetType(AssetManagerAssetType asset)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateAssetType"), asset));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task UpdateAssetTypeAsync(AssetManagerAssetType asset)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateAssetType"), asset);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Posts the bare asset-type id for deletion. An unsuccessful reply, for example one caused
		/// by a referenced type, arrives only as the thrown exception.
		/// </summary>
		public void DeleteAssetType(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteAssetType"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task DeleteAssetTypeAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteAssetType"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// The three arguments are packed into an anonymous object whose member names come from the
		/// parameter names. GetAssets(5, null) posts userId = 5, isActive = null, fillUserAccess =
		/// false. Renaming a parameter renames the matching member of the posted object.
		/// </summary>
		public AssetManagerAsset[] GetAssets(
			System.Int32 userId,
			System.Boolean? isActive,
			System.Boolean fillUserAccess = false)
		{
			// fillUserAccess is always a member of the body, so omitting it at the call site posts
			// false explicitly rather than leaving the member out.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset[]>>(() => SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssets"), new
			{
				userId,
				isActive,
				fillUserAccess
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Builds the same three-member object as GetAssets. Both member lists must stay identical,
		/// or the two forms will send different shapes to one endpoint.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerAsset[]> GetAssetsAsync(
			System.Int32 userId,
			System.Boolean? isActive,
			System.Boolean fillUserAccess = false)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssets"), new
			{
				userId,
				isActive,
				fillUserAccess
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the bare user id and returns the Int32 count carried in Data.
		/// </summary>
		public System.Int32 GetActiveAssetsCountByUserId(System.Int32 userId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<System.Int32>>(() => SendPostRequestAsync<System.Int32, object>(EnviromentHelper.GetUri("esAssetManager/GetActiveAssetsCountByUserId"), userId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<System.Int32> GetActiveAssetsCountByUserIdAsync(System.Int32 userId)
		{
			var response = await SendPostRequestAsync<System.Int32, object>(EnviromentHelper.GetUri("esAssetManager/GetActiveAssetsCountByUserId"), userId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// The single orgUserId is posted bare, so its parameter name is not sent. Data holds the
		/// TinyAssetManagerAsset array.
		/// </summary>
		public TinyAssetManagerAsset[] GetAllTinyAssetsByUserTagTypeId(System.Int32 orgUserId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TinyAssetManagerAsset[]>>(() => SendPostRequestAsync<TinyAssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAllTinyAssetsByUserTagTypeId"), orgUserId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<TinyAssetManagerAsset[]> GetAllTinyAssetsByUserTagTypeIdAsync(System.Int32 orgUserId)
		{
			var response = await SendPostRequestAsync<TinyAssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAllTinyAssetsByUserTagTypeId"), orgUserId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Five members go into the body: userId, isActive, filterByTags, assetTypesFilter and
		/// fillUserAccess. A null filterByTags or assetTypesFilter is placed in the object as a
		/// null member; nothing is validated locally.
		/// </summary>
		public AssetManagerAsset[] GetAssetsWithTags(
			System.Int32 userId,
			System.Boolean? isActive,
			TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TagTypeFilter[] filterByTags,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetFilter assetTypesFilter,
			System.Boolean fillUserAccess = false)
		{
			// The member names in this anonymous object (userId, isActive, filterByTags,
			// assetTypesFilter, fillUserAccess) are the names the endpoint receives, so they must
			// match the names used by the async form.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset[]>>(() => SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsWithTags"), new
			{
				userId,
				isActive,
				filterByTags,
				assetTypesFilter,
				fillUserAccess
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form with the same five-member body and the same default of false for
		/// fillUserAccess.
		/// </summary>
		public async System.Threading.Tasks.Task<AssetManagerAsset[]> GetAssetsWithTagsAsync(
			System.Int32 userId,
			System.Boolean? isActive,
			TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TagTypeFilter[] filterByTags,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetFilter assetTypesFilter,
			System.Boolean fillUserAccess = false)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsWithTags"), new
			{
				userId,
				isActive,
				filterByTags,
				assetTypesFilter,
				fillUserAccess
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the bare asset id and returns one AssetManagerAsset, or null if a successful reply
		/// carries none.
		/// </summary>
		public AssetManagerAsset GetAsset(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset>>(() => SendPostRequestAsync<AssetManagerAsset, object>(EnviromentHelper.GetUri("esAssetManager/GetAsset"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAsset> GetAssetAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset, object>(EnviromentHelper.GetUri("esAssetManager/GetAsset"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the asset object as the whole body and returns the int in Data.
		/// </summary>
		public int AddAsset(AssetManagerAsset asset)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<int>>(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddAsset"), asset));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<int> AddAssetAsync(AssetManagerAsset asset)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAssetManager/AddAsset"), asset);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the whole asset for update and does not read anything back.
		/// </summary>
		public void UpdateAsset(AssetManagerAsset asset)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateAsset"), asset));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task UpdateAssetAsync(AssetManagerAsset asset)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateAsset"), asset);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Posts the bare asset id for deletion. No result is returned, and failure is reported
		/// only by the exception.
		/// </summary>
		public void DeleteAsset(System.Int32 id)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteAsset"), id));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task DeleteAssetAsync(System.Int32 id)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/DeleteAsset"), id);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// The asset id is the whole body. The reply's Data is an array of
		/// AssetManagerAssetPredecessor entries, returned without copying.
		/// </summary>
		public AssetManagerAssetPredecessor[] GetAssetPredecessors(System.Int32 assetId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetPredecessor[]>>(() => SendPostRequestAsync<AssetManagerAssetPredecessor[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetPredecessors"), assetId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAssetPredecessor[]> GetAssetPredecessorsAsync(System.Int32 assetId)
		{
			var response = await SendPostRequestAsync<AssetManagerAssetPredecessor[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetPredecessors"), assetId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Reads a single predecessor by its own id, which is posted bare, rather than by the asset
		/// id used in GetAssetPredecessors.
		/// </summary>
		public AssetManagerAssetPredecessor GetAssetPredecessor(System.Int32 predecessorId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAssetPredecessor>>(() => SendPostRequestAsync<AssetManagerAssetPredecessor, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetPredecessor"), predecessorId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAssetPredecessor> GetAssetPredecessorAsync(System.Int32 predecessorId)
		{
			var response = await SendPostRequestAsync<AssetManagerAssetPredecessor, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetPredecessor"), predecessorId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts orgUserId and collectedAssets together as two members. An empty or null
		/// collectedAssets is still sent; no local check skips the request when there is nothing to
		/// update.
		/// </summary>
		public void UpdateDeletedUserAssets(
			System.Int32 orgUserId,
			System.Int32[] collectedAssets)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateDeletedUserAssets"), new
			{
				orgUserId,
				collectedAssets
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		/// <summary>
		/// Awaitable form with the same two-member body. Member names again follow the parameter
		/// names.
		/// </summary>
		public async System.Threading.Tasks.Task UpdateDeletedUserAssetsAsync(
			System.Int32 orgUserId,
			System.Int32[] collectedAssets)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/UpdateDeletedUserAssets"), new
			{
				orgUserId,
				collectedAssets
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Sends the asset id and an AssetDispositionStatus value as members assetId and status.
		/// How the enum value is encoded is left to SendPostRequestAsync.
		/// </summary>
		public void SetInactiveAsset(
			System.Int32 assetId,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetDispositionStatus status)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/SetInactiveAsset"), new
			{
				assetId,
				status
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task SetInactiveAssetAsync(
			System.Int32 assetId,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetDispositionStatus status)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/SetInactiveAsset"), new
			{
				assetId,
				status
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Usage lookup keyed by a property id. This method and the three that follow differ only
		/// in endpoint path and in which kind of id the bare integer stands for; each returns an
		/// AssetUsage array.
		/// </summary>
		public AssetUsage[] GetAssetUsageByProperty(System.Int32 propertyId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetUsage[]>>(() => SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByProperty"), propertyId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetUsage[]> GetAssetUsageByPropertyAsync(System.Int32 propertyId)
		{
			var response = await SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByProperty"), propertyId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts a category id and returns the AssetUsage rows from Data.
		/// </summary>
		public AssetUsage[] GetAssetUsageByCategory(System.Int32 categoryId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetUsage[]>>(() => SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByCategory"), categoryId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetUsage[]> GetAssetUsageByCategoryAsync(System.Int32 categoryId)
		{
			var response = await SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByCategory"), categoryId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts a section id and returns the AssetUsage rows from Data.
		/// </summary>
		public AssetUsage[] GetAssetUsageBySection(System.Int32 sectionId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetUsage[]>>(() => SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageBySection"), sectionId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetUsage[]> GetAssetUsageBySectionAsync(System.Int32 sectionId)
		{
			var response = await SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageBySection"), sectionId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts an asset-type id and returns the AssetUsage rows from Data.
		/// </summary>
		public AssetUsage[] GetAssetUsageByType(System.Int32 assetTypeId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetUsage[]>>(() => SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByType"), assetTypeId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetUsage[]> GetAssetUsageByTypeAsync(System.Int32 assetTypeId)
		{
			var response = await SendPostRequestAsync<AssetUsage[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageByType"), assetTypeId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// The rows come from the caller and are posted together with the caption, so an array
		/// returned by one of the GetAssetUsageBy methods can be passed straight back in. The byte
		/// array in Data is returned as is.
		/// </summary>
		public byte[] GetAssetUsageExcel(
			System.String caption,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetUsage[] assets)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<System.Byte[]>>(() => SendPostRequestAsync<System.Byte[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageExcel"), new
			{
				caption,
				assets
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form. The two members caption and assets keep the parameter names, and a null
		/// caption is sent as a null member.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Byte[]> GetAssetUsageExcelAsync(
			System.String caption,
			TalleRex.EnterpriseServer.Base.AssetManager.AssetUsage[] assets)
		{
			var response = await SendPostRequestAsync<System.Byte[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetUsageExcel"), new
			{
				caption,
				assets
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the bare predecessor id and expects no result. Which asset is affected is
		/// determined by the endpoint from that id alone.
		/// </summary>
		public void ReplaceCurrentAssetWithPredecessor(System.Int32 predecessorId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/ReplaceCurrentAssetWithPredecessor"), predecessorId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task ReplaceCurrentAssetWithPredecessorAsync(System.Int32 predecessorId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/ReplaceCurrentAssetWithPredecessor"), predecessorId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Two-member body. GetAssetsBySectionId(5, 12) posts userId = 5, sectionId = 12. The
		/// sibling methods send categoryId or typeId as the second member instead, because each
		/// name comes from its parameter.
		/// </summary>
		public AssetManagerAsset[] GetAssetsBySectionId(
			System.Int32 userId,
			System.Int32 sectionId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset[]>>(() => SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsBySectionId"), new
			{
				userId,
				sectionId
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAsset[]> GetAssetsBySectionIdAsync(
			System.Int32 userId,
			System.Int32 sectionId)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsBySectionId"), new
			{
				userId,
				sectionId
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Same shape as GetAssetsBySectionId, but the second member is categoryId, so the endpoint
		/// receives a differently named member for the filter.
		/// </summary>
		public AssetManagerAsset[] GetAssetsByCategoryId(
			System.Int32 userId,
			System.Int32 categoryId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset[]>>(() => SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsByCategoryId"), new
			{
				userId,
				categoryId
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAsset[]> GetAssetsByCategoryIdAsync(
			System.Int32 userId,
			System.Int32 categoryId)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsByCategoryId"), new
			{
				userId,
				categoryId
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Same shape again, with typeId as the second member. Keep the parameter name in step with
		/// what the GetAssetsByTypeId endpoint reads.
		/// </summary>
		public AssetManagerAsset[] GetAssetsByTypeId(
			System.Int32 userId,
			System.Int32 typeId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset[]>>(() => SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsByTypeId"), new
			{
				userId,
				typeId
			}));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAsset[]> GetAssetsByTypeIdAsync(
			System.Int32 userId,
			System.Int32 typeId)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset[], object>(EnviromentHelper.GetUri("esAssetManager/GetAssetsByTypeId"), new
			{
				userId,
				typeId
			});
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the string as the body. A null or empty value is sent as given, because no local
		/// check runs before the request.
		/// </summary>
		public AssetManagerAsset GetAssetByQrCodeSerialNumber(System.String qrCodeSerialNumber)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerAsset>>(() => SendPostRequestAsync<AssetManagerAsset, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetByQrCodeSerialNumber"), qrCodeSerialNumber));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerAsset> GetAssetByQrCodeSerialNumberAsync(System.String qrCodeSerialNumber)
		{
			var response = await SendPostRequestAsync<AssetManagerAsset, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetByQrCodeSerialNumber"), qrCodeSerialNumber);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the image64 string bare and returns the string carried in Data of a successful
		/// reply.
		/// </summary>
		public System.String DecodeAssetQrCode(System.String image64)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<System.String>>(() => SendPostRequestAsync<System.String, object>(EnviromentHelper.GetUri("esAssetManager/DecodeAssetQrCode"), image64));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<System.String> DecodeAssetQrCodeAsync(System.String image64)
		{
			var response = await SendPostRequestAsync<System.String, object>(EnviromentHelper.GetUri("esAssetManager/DecodeAssetQrCode"), image64);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Sends the whole RenamePropertyMetaData array in one request. This code reports only
		/// overall success or failure, not a per-entry outcome.
		/// </summary>
		public void RenamePropertyMetaData(TalleRex.EnterpriseServer.Base.AssetManager.RenamePropertyMetaData[] data)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/RenamePropertyMetaData"), data));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task RenamePropertyMetaDataAsync(TalleRex.EnterpriseServer.Base.AssetManager.RenamePropertyMetaData[] data)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/RenamePropertyMetaData"), data);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Empty-body read returning AssetManagerTinySection entries from Data.
		/// </summary>
		public AssetManagerTinySection[] GetTinyAssetsSections()
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerTinySection[]>>(() => SendPostRequestAsync<AssetManagerTinySection[], object>(EnviromentHelper.GetUri("esAssetManager/GetTinyAssetsSections"), new { }));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerTinySection[]> GetTinyAssetsSectionsAsync()
		{
			var response = await SendPostRequestAsync<AssetManagerTinySection[], object>(EnviromentHelper.GetUri("esAssetManager/GetTinyAssetsSections"), new { });
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the DeviceType value bare and returns one AssetManagerDeviceMapping, or null when
		/// a successful reply carries none.
		/// </summary>
		public AssetManagerDeviceMapping GetAssetManagerDeviceMapping(DeviceType deviceType)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<AssetManagerDeviceMapping>>(() => SendPostRequestAsync<AssetManagerDeviceMapping, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetManagerDeviceMapping"), deviceType));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		public async System.Threading.Tasks.Task<AssetManagerDeviceMapping> GetAssetManagerDeviceMappingAsync(DeviceType deviceType)
		{
			var response = await SendPostRequestAsync<AssetManagerDeviceMapping, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetManagerDeviceMapping"), deviceType);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}

		/// <summary>
		/// Posts the mapping object and returns nothing. Reading it back requires
		/// GetAssetManagerDeviceMapping with the matching DeviceType.
		/// </summary>
		public void SetAssetManagerDeviceMapping(AssetManagerDeviceMapping mapping)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse>(() => SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/SetAssetManagerDeviceMapping"), mapping));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}
		public async System.Threading.Tasks.Task SetAssetManagerDeviceMappingAsync(AssetManagerDeviceMapping mapping)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esAssetManager/SetAssetManagerDeviceMapping"), mapping);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Data is a nullable DeviceType, so a successful reply can return null without an
		/// exception. Callers must treat null as a valid answer, distinct from a failure.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType? GetAssetManagerDeviceMappingDeviceType(int assetTypeId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync<TalleRex.Base.BaseProxy.Base.Models.ApiResponse<TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType?>>(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType?, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetManagerDeviceMappingDeviceType"), assetTypeId));
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
		/// <summary>
		/// Awaitable form. The asset-type id is posted bare, and the nullable DeviceType in Data is
		/// returned unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType?> GetAssetManagerDeviceMappingDeviceTypeAsync(int assetTypeId)
		{
			var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType?, object>(EnviromentHelper.GetUri("esAssetManager/GetAssetManagerDeviceMappingDeviceType"), assetTypeId);
			if (!(response.IsSuccess))
			{
				throw response.GetException();
			}
			return (response.Data);
		}
	}
}
