/*
 * Gives client code typed access to the enterprise server's Renvedor PBX operations by turning
 * each method call into a POST to a path of the form esRenvedorPbx/<operation>. Operations come in
 * pairs: the async form awaits SendPostRequestAsync from the ServiceProxy base, and the blocking
 * form runs the same request through AsyncHelpers.RunSync. Arguments are packed into an anonymous
 * object, except for two tenant lists that send the bare package id. EnviromentHelper.GetUri
 * builds the address, and a failed result becomes an exception, so callers get either the typed
 * Data or a throw. The class declares no fields, so calls share only what the base class holds.
 */
using Client = TalleRex.EnterpriseServer.Client;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Derives from ServiceProxy, whose SendPostRequestAsync carries every request here; this class
	/// adds only endpoint paths, argument packing and the success check on top of it.
	/// </summary>
	public class esRenvedorPbx : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// Test Renvedor PBX connection
		/// </summary>
		/// <returns>System.Boolean</returns>
		public bool TestRenvedorPbxConnection(int serviceId, string serverUrl, string apiKey, bool useExistingApiKey = false)
		{
			// Blocking form of the connection test. RunSync is handed a lambda that starts the
			// async request, and the method does not return until the result exists. All four
			// arguments travel in one anonymous object; useExistingApiKey defaults to false, so a
			// caller that omits it sends false. The trailing true goes to the base method
			// unchanged. default(CancellationToken) is a token that is never cancelled, so nothing
			// here can abort the request.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esRenvedorPbx/TestRenvedorPbxConnection"), new
			{
				serviceId = serviceId,
				serverUrl = serverUrl,
				apiKey = apiKey,
				useExistingApiKey = useExistingApiKey
			}, true, default(System.Threading.CancellationToken)));
			
			// A failed call never reaches result.Data; the result's own exception is thrown
			// instead. So false from this method means the server answered false, not that the
			// request failed.
			if (!result.IsSuccess)
			{
				// Throws whatever GetException builds for the failed result; the exception's type
				// and message come from the result object, not from this class.
				throw result.GetException();
			}
			// Hands back Data exactly as deserialized, with no further checks or conversion on the
			// client side.
			return result.Data;
		}
		
		/// <summary>
		/// Awaitable twin of the blocking test, sending the same path and the same four fields.
		/// When changing either form, keep the path string and field names identical in both,
		/// because nothing shared enforces it.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> TestRenvedorPbxConnectionAsync(int serviceId, string serverUrl, string apiKey, bool useExistingApiKey = false)
		{
			// The endpoint string is repeated verbatim in each form. GetUri receives the relative
			// path, and its result is the address SendPostRequestAsync posts to.
			var result = await base.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esRenvedorPbx/TestRenvedorPbxConnection"), new
			{
				serviceId = serviceId,
				serverUrl = serverUrl,
				apiKey = apiKey,
				useExistingApiKey = useExistingApiKey
			}, true, default(System.Threading.CancellationToken));
			
			// The same success gate as the blocking form, so both forms fail the same way for the
			// same result.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get PBX tenants for a space
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenant[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenant[] GetPbxTenants(int packageId)
		{
			// Unlike most calls here, the body is the bare packageId integer rather than an object
			// with a packageId field, so the endpoint receives a single number. Whatever array the
			// server sends as Data, empty or null included, is passed on unchanged.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetPbxTenants"), packageId, true, default(System.Threading.CancellationToken)));
			
			// Throws before Data is touched, so a caller never receives a partial or default array
			// from a failed request.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async counterpart of GetPbxTenants, with the same bare-integer body; the two must change
		/// together if the endpoint ever expects a named field.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[]> GetPbxTenantsAsync(int packageId)
		{
			// Awaiting here frees the calling thread while the request is in flight, unlike the
			// RunSync path, which waits for it.
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetPbxTenants"), packageId, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get PBX tenant by ID
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenant</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenant GetPbxTenant(int packageId, int tenantId)
		{
			// Both ids are sent together in one object. This method does no check of its own on
			// either value, so zero or negative ids reach the server as given.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetPbxTenant"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			// Failure is decided only by IsSuccess; a missing tenant counts as a failure only if
			// the server marks the result that way.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// When the call succeeds, Data is returned as received and may be null for this
			// reference type. Callers should not assume a non-null tenant comes back.
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the single-tenant lookup, with the same two-field body and the same path.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenant> GetPbxTenantAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetPbxTenant"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get PBX tenants from Renvedor that can be imported
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenant[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenant[] GetImportablePbxTenants(int packageId)
		{
			// Uses the same bare-integer body and array element type as GetPbxTenants, but a
			// different endpoint. The two lists are told apart only by the path string, so a
			// copied path would silently return the other list.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetImportablePbxTenants"), packageId, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// The PbxTenant entries returned here are the same type as stored tenants, and nothing
			// on the client marks them as not yet imported.
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the importable-tenant listing; keep its path and bare-integer body in step
		/// with the blocking form above.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[]> GetImportablePbxTenantsAsync(int packageId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenant[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetImportablePbxTenants"), packageId, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Add new PBX tenant
		/// </summary>
		/// <returns>System.Int32</returns>
		public int AddPbxTenant(int packageId, TalleRex.EnterpriseServer.Base.PBX.PbxTenant tenant)
		{
			// The whole tenant object is nested under a tenant field next to packageId. Nothing is
			// copied or validated first, so a null tenant is sent as null.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esRenvedorPbx/AddPbxTenant"), new
			{
				packageId = packageId,
				tenant = tenant
			}, true, default(System.Threading.CancellationToken)));
			
			// Only a failed result throws. An int the server returns with success, whatever its
			// value, is passed on to the caller.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the add. The body is built from the same two arguments, so a change to the
		/// tenant type changes both requests alike.
		/// </summary>
		public async System.Threading.Tasks.Task<int> AddPbxTenantAsync(int packageId, TalleRex.EnterpriseServer.Base.PBX.PbxTenant tenant)
		{
			var result = await base.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esRenvedorPbx/AddPbxTenant"), new
			{
				packageId = packageId,
				tenant = tenant
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// The int comes straight from Data; this client attaches no meaning to particular
			// values.
			return result.Data;
		}

		/// <summary>
		/// Update PBX tenant
		/// </summary>
		public void UpdatePbxTenant(int packageId, TalleRex.EnterpriseServer.Base.PBX.PbxTenant tenant)
		{
			// Uses the non-generic SendPostRequestAsync because no value is expected back. The
			// result is still checked, since a silent failure would otherwise look like success.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UpdatePbxTenant"), new
			{
				packageId = packageId,
				tenant = tenant
			}, true, default(System.Threading.CancellationToken)));
			
			// The only outcome a caller can observe is an exception; returning normally means the
			// result reported success.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		
		/// <summary>
		/// Returns a plain Task. Awaiting it raises the same exception as the blocking form when
		/// the update fails.
		/// </summary>
		public async System.Threading.Tasks.Task UpdatePbxTenantAsync(int packageId, TalleRex.EnterpriseServer.Base.PBX.PbxTenant tenant)
		{
			var result = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UpdatePbxTenant"), new
			{
				packageId = packageId,
				tenant = tenant
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		/// <summary>
		/// Delete PBX tenant
		/// </summary>
		public void DeletePbxTenant(int packageId, int tenantId)
		{
			// Sends packageId and tenantId. Deleting twice, or an id that no longer exists, yields
			// whatever result the server gives, and this method throws only when that result is
			// marked unsuccessful.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/DeletePbxTenant"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			// With nothing to return, this check is the whole outcome of the call apart from the
			// server-side effect.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		
		/// <summary>
		/// Async form of the delete, posting the same pair of ids to the same path.
		/// </summary>
		public async System.Threading.Tasks.Task DeletePbxTenantAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/DeletePbxTenant"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		/// <summary>
		/// Import a tenant from Renvedor
		/// </summary>
		public void ImportPbxTenant(int packageId, string tenantCode)
		{
			// Names the tenant by the string tenantCode rather than a numeric id. The string is
			// passed unchecked, so null or empty values are sent as they are.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/ImportPbxTenant"), new
			{
				packageId = packageId,
				tenantCode = tenantCode
			}, true, default(System.Threading.CancellationToken)));
			
			// An import the server rejects surfaces here as an exception; a successful import
			// returns nothing for the caller to read.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		
		/// <summary>
		/// Async form of the import, with the same tenantCode body.
		/// </summary>
		public async System.Threading.Tasks.Task ImportPbxTenantAsync(int packageId, string tenantCode)
		{
			var result = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/ImportPbxTenant"), new
			{
				packageId = packageId,
				tenantCode = tenantCode
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		/// <summary>
		/// Get organizations available for PBX tenant linking in a space
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxAvailableOrg[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxAvailableOrg[] GetAvailableOrgsForTenant(int packageId, int? excludeTenantId)
		{
			// excludeTenantId is nullable and is placed in the body unchanged; no substitute value
			// such as zero is chosen here when it is null.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxAvailableOrg[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetAvailableOrgsForTenant"), new
			{
				packageId = packageId,
				excludeTenantId = excludeTenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// Returns the PbxAvailableOrg array as sent. Any filtering by excludeTenantId happens
			// on the receiving side, not in this client.
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the available-orgs query, carrying the same nullable field.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxAvailableOrg[]> GetAvailableOrgsForTenantAsync(int packageId, int? excludeTenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxAvailableOrg[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetAvailableOrgsForTenant"), new
			{
				packageId = packageId,
				excludeTenantId = excludeTenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get Teams app info for a PBX tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo GetTeamsApp(int packageId, int pbxTenantId)
		{
			// The Teams calls key the tenant by a field named pbxTenantId, whereas the tenant and
			// extension calls use tenantId. Copying a body from one group to the other without
			// renaming the field changes the request.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken)));
			
			// A missing Teams app is an error here only if the server marks the result
			// unsuccessful; otherwise Data may simply be null.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the Teams app lookup, same path and field names.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo> GetTeamsAppAsync(int packageId, int pbxTenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Create Azure AD app registration for Teams integration
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo CreateTeamsApp(int packageId, int pbxTenantId)
		{
			// Shares its body shape and return type with GetTeamsApp. Only the path differs, so a
			// wrong path string would read instead of create, or the reverse, with no type error
			// to catch it.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken)));
			
			// The blocking create waits for the whole server-side operation before this check
			// runs, which can take longer than the plain lookups.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the create, preferable where a caller cannot afford to block a thread for
		/// the whole request.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo> CreateTeamsAppAsync(int packageId, int pbxTenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Link an existing Azure AD app to a PBX tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo LinkExistingTeamsApp(int packageId, int pbxTenantId, string clientId, string clientSecret)
		{
			// clientId and clientSecret are placed in the request body alongside the two ids. The
			// class stores neither value in a field.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkExistingTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId,
				clientId = clientId,
				clientSecret = clientSecret
			}, true, default(System.Threading.CancellationToken)));
			
			// On failure the supplied credentials are not echoed back by this method; only the
			// result's exception is thrown.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the link, sending the same four fields; keep the field names identical to
		/// the blocking form.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo> LinkExistingTeamsAppAsync(int packageId, int pbxTenantId, string clientId, string clientSecret)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkExistingTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId,
				clientId = clientId,
				clientSecret = clientSecret
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Unlink Teams app from PBX tenant
		/// </summary>
		public void UnlinkTeamsApp(int packageId, int pbxTenantId)
		{
			// Counterpart of LinkExistingTeamsApp that takes only the two ids. It uses the
			// non-generic send because nothing comes back.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UnlinkTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		
		/// <summary>
		/// Async form of the unlink; the returned Task faults with the result's exception when the
		/// call fails.
		/// </summary>
		public async System.Threading.Tasks.Task UnlinkTeamsAppAsync(int packageId, int pbxTenantId)
		{
			var result = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UnlinkTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		/// <summary>
		/// Rotate Teams app client secret
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo RotateTeamsApp(int packageId, int pbxTenantId)
		{
			// Returns a PbxTeamsAppInfo like the create and link calls, so callers can read the
			// updated app details through the same type after a rotation.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/RotateTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken)));
			
			// A failed rotation throws before any Data is read, so the caller never gets a stale
			// PbxTeamsAppInfo from a failed call.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the rotation, posting the same two ids.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo> RotateTeamsAppAsync(int packageId, int pbxTenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTeamsAppInfo, object>(EnviromentHelper.GetUri("esRenvedorPbx/RotateTeamsApp"), new
			{
				packageId = packageId,
				pbxTenantId = pbxTenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Check if organization is linked to any PBX tenant in the space
		/// </summary>
		/// <returns>System.Boolean</returns>
		public bool IsOrgLinkedToPbxTenant(int packageId, int orgItemId)
		{
			// As with the connection test, false here is a server answer. Request failures throw
			// before Data is read, so the bool never falls back to false because of an error.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esRenvedorPbx/IsOrgLinkedToPbxTenant"), new
			{
				packageId = packageId,
				orgItemId = orgItemId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the link check, with the same packageId and orgItemId fields.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> IsOrgLinkedToPbxTenantAsync(int packageId, int orgItemId)
		{
			var result = await base.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esRenvedorPbx/IsOrgLinkedToPbxTenant"), new
			{
				packageId = packageId,
				orgItemId = orgItemId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get PBX user extensions for an account in a space
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension[] GetUserExtensions(int packageId, int accountId)
		{
			// Keyed by accountId within the package, unlike the tenant-wide extension lists
			// further down, which take a tenantId.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetUserExtensions"), new
			{
				packageId = packageId,
				accountId = accountId
			}, true, default(System.Threading.CancellationToken)));
			
			// An account with no extensions is not treated specially here; whatever Data holds,
			// empty array or null, is returned after a successful call.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the per-account extension query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension[]> GetUserExtensionsAsync(int packageId, int accountId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetUserExtensions"), new
			{
				packageId = packageId,
				accountId = accountId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get available Renvedor extensions that can be linked to a user
		/// </summary>
		/// <returns>TalleRex.Providers.Base.PBX.RenvedorExtensionInfo[]</returns>
		public TalleRex.Providers.Base.PBX.RenvedorExtensionInfo[] GetAvailableExtensionsForUser(int packageId, int orgItemId)
		{
			// Returns RenvedorExtensionInfo from the Providers namespace rather than an
			// EnterpriseServer PBX type. The argument is orgItemId, not accountId, although the
			// method name speaks of a user.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.Providers.Base.PBX.RenvedorExtensionInfo[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetAvailableExtensionsForUser"), new
			{
				packageId = packageId,
				orgItemId = orgItemId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the available-extension query, with the same element type and the same
		/// orgItemId field.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.PBX.RenvedorExtensionInfo[]> GetAvailableExtensionsForUserAsync(int packageId, int orgItemId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.Providers.Base.PBX.RenvedorExtensionInfo[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetAvailableExtensionsForUser"), new
			{
				packageId = packageId,
				orgItemId = orgItemId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Link a Renvedor extension to a user
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension LinkUserExtension(int packageId, int accountId, int orgItemId, int renvedorExtensionId)
		{
			// Sends four int ids: packageId, accountId, orgItemId and renvedorExtensionId. None is
			// checked here, and because they share a type, swapping two of them compiles and can
			// only be caught on the receiving side.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkUserExtension"), new
			{
				packageId = packageId,
				accountId = accountId,
				orgItemId = orgItemId,
				renvedorExtensionId = renvedorExtensionId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// Returns the single PbxUserExtension the server sends back for the new link,
			// unchanged.
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the link, with the same four fields in the same order.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension> LinkUserExtensionAsync(int packageId, int accountId, int orgItemId, int renvedorExtensionId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserExtension, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkUserExtension"), new
			{
				packageId = packageId,
				accountId = accountId,
				orgItemId = orgItemId,
				renvedorExtensionId = renvedorExtensionId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Unlink a Renvedor extension from a user
		/// </summary>
		public void UnlinkUserExtension(int packageId, int accountId, int renvedorExtensionId)
		{
			// Takes three ids. orgItemId is not part of this body, even though LinkUserExtension
			// sends one, so the unlink is identified by account and extension alone.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UnlinkUserExtension"), new
			{
				packageId = packageId,
				accountId = accountId,
				renvedorExtensionId = renvedorExtensionId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}
		
		/// <summary>
		/// Async form of the unlink, with the same three-field body.
		/// </summary>
		public async System.Threading.Tasks.Task UnlinkUserExtensionAsync(int packageId, int accountId, int renvedorExtensionId)
		{
			var result = await base.SendPostRequestAsync(EnviromentHelper.GetUri("esRenvedorPbx/UnlinkUserExtension"), new
			{
				packageId = packageId,
				accountId = accountId,
				renvedorExtensionId = renvedorExtensionId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
		}

		/// <summary>
		/// Get tenant extension assignment statistics
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantExtensionStats</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantExtensionStats GetTenantExtensionStats(int packageId, int tenantId)
		{
			// Asks for one PbxTenantExtensionStats object per tenant. All counts come from the
			// server; this client computes nothing from them.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantExtensionStats, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantExtensionStats"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the statistics call.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantExtensionStats> GetTenantExtensionStatsAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantExtensionStats, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantExtensionStats"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get linked extensions for a tenant (in ASSIGNED state)
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxLinkedExtension[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxLinkedExtension[] GetLinkedExtensions(int packageId, int tenantId)
		{
			// Returns PbxLinkedExtension entries for the tenant. Its body matches the unlinked and
			// misconfigured queries exactly, so again only the path decides which list comes back.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxLinkedExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetLinkedExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the linked-extension query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxLinkedExtension[]> GetLinkedExtensionsAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxLinkedExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetLinkedExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get unlinked extensions for a tenant (no assigned user)
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxUnlinkedExtension[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxUnlinkedExtension[] GetUnlinkedExtensions(int packageId, int tenantId)
		{
			// Same two-field body as the linked query but a distinct element type,
			// PbxUnlinkedExtension. A path mix-up here would fail at deserialization rather than
			// silently return the wrong list.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUnlinkedExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetUnlinkedExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the unlinked-extension query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxUnlinkedExtension[]> GetUnlinkedExtensionsAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUnlinkedExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetUnlinkedExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Bulk link multiple extensions (email-based lookup)
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxBulkLinkResult</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxBulkLinkResult BulkLinkExtensions(int packageId, int tenantId, TalleRex.EnterpriseServer.Base.PBX.PbxExtensionLinkRequest[] requests)
		{
			// The whole requests array goes out in one POST and one PbxBulkLinkResult comes back.
			// A null or empty array is sent as given, and no batching happens on the client.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkLinkResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkLinkExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				requests = requests
			}, true, default(System.Threading.CancellationToken)));
			
			// Only result.IsSuccess decides whether to throw. Anything recorded inside the
			// returned PbxBulkLinkResult, such as outcomes for single entries, is left for the
			// caller to inspect.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the bulk link. For large request arrays it avoids holding a thread for the
		/// whole request.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxBulkLinkResult> BulkLinkExtensionsAsync(int packageId, int tenantId, TalleRex.EnterpriseServer.Base.PBX.PbxExtensionLinkRequest[] requests)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkLinkResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkLinkExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				requests = requests
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get org users available in the tenant org for the picker
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxUserPicker[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxUserPicker[] GetTenantOrgUsers(int packageId, int tenantId)
		{
			// Returns PbxUserPicker entries for the tenant's organisation, keyed by tenantId like
			// the other tenant-wide queries.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantOrgUsers"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the org-user query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxUserPicker[]> GetTenantOrgUsersAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxUserPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantOrgUsers"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get misconfigured extensions (ASSIGNED state but no assigned user)
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxMisconfiguredExtension[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxMisconfiguredExtension[] GetMisconfiguredExtensions(int packageId, int tenantId)
		{
			// Another tenant-wide query with the packageId and tenantId body; its element type,
			// PbxMisconfiguredExtension, is what sets it apart from the linked and unlinked lists.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxMisconfiguredExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetMisconfiguredExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the misconfigured-extension query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxMisconfiguredExtension[]> GetMisconfiguredExtensionsAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxMisconfiguredExtension[], object>(EnviromentHelper.GetUri("esRenvedorPbx/GetMisconfiguredExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Bulk unlink multiple extensions
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxBulkUnlinkResult</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxBulkUnlinkResult BulkUnlinkExtensions(int packageId, int tenantId, int[] renvedorExtensionIds)
		{
			// Takes raw renvedorExtensionIds instead of request objects. Duplicates or an empty
			// array are sent as given, with no filtering here.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkUnlinkResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkUnlinkExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				renvedorExtensionIds = renvedorExtensionIds
			}, true, default(System.Threading.CancellationToken)));
			
			// As with the bulk link, a successful result may still describe entries that were not
			// unlinked; that detail lives in Data, not in an exception.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the bulk unlink.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxBulkUnlinkResult> BulkUnlinkExtensionsAsync(int packageId, int tenantId, int[] renvedorExtensionIds)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkUnlinkResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkUnlinkExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				renvedorExtensionIds = renvedorExtensionIds
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Bulk delete multiple extensions
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxBulkDeleteResult</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxBulkDeleteResult BulkDeleteExtensions(int packageId, int tenantId, int[] renvedorExtensionIds)
		{
			// Same body shape as BulkUnlinkExtensions, differing only in path and result type. A
			// mistaken path string could delete where an unlink was meant, and the compiler would
			// not notice because the argument lists match.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkDeleteResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkDeleteExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				renvedorExtensionIds = renvedorExtensionIds
			}, true, default(System.Threading.CancellationToken)));
			
			// Only a failed call as a whole throws; inspect the returned PbxBulkDeleteResult for
			// the outcome of each id.
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the bulk delete, posting the same id array.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxBulkDeleteResult> BulkDeleteExtensionsAsync(int packageId, int tenantId, int[] renvedorExtensionIds)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxBulkDeleteResult, object>(EnviromentHelper.GetUri("esRenvedorPbx/BulkDeleteExtensions"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				renvedorExtensionIds = renvedorExtensionIds
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Get the voice policies status for a tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus GetTenantVoicePoliciesStatus(int packageId, int tenantId)
		{
			// PbxTenantVoicePoliciesStatus is also what every create, ensure and link call below
			// returns, so callers can read the status through one type before and after a change.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantVoicePoliciesStatus"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the voice-policy status query.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> GetTenantVoicePoliciesStatusAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/GetTenantVoicePoliciesStatus"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// List PSTN gateways available on the tenant's Renvedor PBX server
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[] ListTenantPstnGateways(int packageId, int tenantId)
		{
			// The three list calls share PbxVoicePolicyPicker[] as their element type, so only the
			// path tells gateways, routes and routing policies apart.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantPstnGateways"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]> ListTenantPstnGatewaysAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantPstnGateways"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// List voice routes available on the tenant's Renvedor PBX server
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[] ListTenantVoiceRoutes(int packageId, int tenantId)
		{
			// Lists voice routes with the same body and element type as the gateway list above.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantVoiceRoutes"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the voice-route listing.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]> ListTenantVoiceRoutesAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantVoiceRoutes"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// List voice routing policies available on the tenant's Renvedor PBX server
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[] ListTenantVoiceRoutingPolicies(int packageId, int tenantId)
		{
			// Lists voice routing policies; again, only the path separates this call from the
			// gateway and route lists.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantVoiceRoutingPolicies"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the routing-policy listing.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[]> ListTenantVoiceRoutingPoliciesAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxVoicePolicyPicker[], object>(EnviromentHelper.GetUri("esRenvedorPbx/ListTenantVoiceRoutingPolicies"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Create a new PSTN gateway for the tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus CreatePstnGateway(int packageId, int tenantId)
		{
			// Takes only the two ids; the client sends no gateway details, and the returned status
			// is the way to see what changed.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreatePstnGateway"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the gateway creation.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> CreatePstnGatewayAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreatePstnGateway"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Ensure the tenant's PSTN usage list contains the required routes
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus EnsurePstnUsage(int packageId, int tenantId)
		{
			// Same two-id body as the create calls. The method returns the status object rather
			// than a flag, so callers check the outcome in the fields of that status.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/EnsurePstnUsage"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the PSTN usage call.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> EnsurePstnUsageAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/EnsurePstnUsage"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Create a new voice route for the tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus CreateVoiceRoute(int packageId, int tenantId)
		{
			// Creates a voice route from the two ids alone and returns the refreshed status type
			// shared by this group.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateVoiceRoute"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the voice-route creation.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> CreateVoiceRouteAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateVoiceRoute"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Create a new voice routing policy for the tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus CreateVoiceRoutingPolicy(int packageId, int tenantId)
		{
			// Creates a voice routing policy from the two ids alone; its body is identical to
			// CreateVoiceRoute, so only the path differs.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateVoiceRoutingPolicy"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the routing-policy creation.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> CreateVoiceRoutingPolicyAsync(int packageId, int tenantId)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/CreateVoiceRoutingPolicy"), new
			{
				packageId = packageId,
				tenantId = tenantId
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}

		/// <summary>
		/// Link existing voice policies (gateway, route, routing policy) to a tenant
		/// </summary>
		/// <returns>TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus</returns>
		public TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus LinkExistingVoicePolicies(int packageId, int tenantId, string pstnGatewayIdentity, string voiceRouteIdentity, string voiceRoutingPolicyIdentity)
		{
			// Sends three identity strings with the ids, unchecked. A null or empty identity
			// reaches the server as given, and the server's answer alone decides success.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkExistingVoicePolicies"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				pstnGatewayIdentity = pstnGatewayIdentity,
				voiceRouteIdentity = voiceRouteIdentity,
				voiceRoutingPolicyIdentity = voiceRoutingPolicyIdentity
			}, true, default(System.Threading.CancellationToken)));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			// Returns the same status type as the create calls, so linking existing policies and
			// creating new ones can be followed up the same way.
			return result.Data;
		}
		
		/// <summary>
		/// Async form of the policy link, with the same five fields; keep the field names in step
		/// with the blocking form.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus> LinkExistingVoicePoliciesAsync(int packageId, int tenantId, string pstnGatewayIdentity, string voiceRouteIdentity, string voiceRoutingPolicyIdentity)
		{
			var result = await base.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.PBX.PbxTenantVoicePoliciesStatus, object>(EnviromentHelper.GetUri("esRenvedorPbx/LinkExistingVoicePolicies"), new
			{
				packageId = packageId,
				tenantId = tenantId,
				pstnGatewayIdentity = pstnGatewayIdentity,
				voiceRouteIdentity = voiceRouteIdentity,
				voiceRoutingPolicyIdentity = voiceRoutingPolicyIdentity
			}, true, default(System.Threading.CancellationToken));
			
			if (!result.IsSuccess)
			{
				throw result.GetException();
			}
			return result.Data;
		}
		
		/// <summary>
		/// Parameterless constructor that only chains to the ServiceProxy base. Any setup the proxy
		/// needs happens in the base constructor or elsewhere, since this class sets nothing
		/// itself.
		/// </summary>
		public esRenvedorPbx() : 
				base()
		{
		}
	}
}
