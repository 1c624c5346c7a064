/*
 * Exposes user-related server operations as client calls that each post to an "esUsers/..." route.
 * The operations cover external login links, eligibility and shadow group lookups, logout,
 * two-factor providers, branding text and paged notification groups. Every operation comes as a
 * pair: the async method awaits SendPostRequestAsync directly, and the sync method wraps the same
 * call in AsyncHelpers.RunSync and blocks until the response arrives. Both forms then check
 * IsSuccess on the ApiResponse, throw the exception it supplies on failure, and otherwise return
 * its Data. No method here keeps state of its own, so this code places no order on the calls.
 */
using System;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ExternalLogin;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.Common;
namespace TalleRex.EnterpriseServer.Client
{
    public partial class esUsers : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
		#region Methods

		/// <summary>
		/// Sync form of GetExternalLoginIdentityAsync. The two must keep the same route and
		/// payload, so an edit to one belongs in the other too.
		/// </summary>
		public string GetExternalLoginIdentity(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
		{
			// The payload's property names, type and userId, form the request shape. Renaming one
			// here changes what the server receives even though the C# signature stays the same.
			ApiResponse<System.String> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginIdentity"), new { type = type, userId = userId }, true));
			// A failed call reaches the caller as the exception from GetException rather than as a
			// return value, so callers handle failure by catching it.
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Same request as the sync form, but the calling thread is not held while it runs.
        /// </summary>
        public async Task<string> GetExternalLoginIdentityAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
        {
			ApiResponse<System.String> result = await SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginIdentity"), new { type = type, userId = userId }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// No user id is passed; the request carries only the login type.
		/// </summary>
		public string GetCurrentUserExternalLoginIdentity(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type)
		{
			// The enum value is posted bare rather than wrapped as new { type }. Wrapping it would
			// change the shape this route receives.
			ApiResponse<System.String> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserExternalLoginIdentity"), type, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same bare type payload.
        /// </summary>
        public async Task<string> GetCurrentUserExternalLoginIdentityAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type)
        {
			ApiResponse<System.String> result = await SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserExternalLoginIdentity"), type, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Returns nothing on success, because the non-generic SendPostRequestAsync yields an
		/// ApiResponse that only needs a success check.
		/// </summary>
		public void AssociateExternalLogin(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId, System.String identity)
		{
			// identity is forwarded as given. This client does not check it for null or empty, so
			// such values are not rejected here.
			ApiResponse result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/AssociateExternalLogin"), new { type = type, userId = userId, identity = identity }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
		}

        /// <summary>
        /// Async twin with the same three-field payload.
        /// </summary>
        public async Task AssociateExternalLoginAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId, System.String identity)
        {
			ApiResponse result = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/AssociateExternalLogin"), new { type = type, userId = userId, identity = identity }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
		}

		/// <summary>
		/// Same payload shape as DissociateExternalLoginForced; the two differ here only in the
		/// route they post to.
		/// </summary>
		public void DissociateExternalLogin(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
		{
			ApiResponse result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DissociateExternalLogin"), new { type = type, userId = userId }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
		}

        public async Task DissociateExternalLoginAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
        {
			ApiResponse result = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DissociateExternalLogin"), new { type = type, userId = userId }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
		}

		/// <summary>
		/// Posts the same type and userId payload as DissociateExternalLogin, but to the Forced
		/// route.
		/// </summary>
		public void DissociateExternalLoginForced(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
		{
			ApiResponse result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DissociateExternalLoginForced"), new { type = type, userId = userId }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
		}

        /// <summary>
        /// Async twin of the forced route call.
        /// </summary>
        public async Task DissociateExternalLoginForcedAsync(TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, int userId)
        {
			ApiResponse result = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/DissociateExternalLoginForced"), new { type = type, userId = userId }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
		}

		/// <summary>
		/// Sends the destination, login type and key/value arguments in one request and returns the
		/// server's ExternalLoginResponse unchanged.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse GetExternalLoginIdentityFromMsGraph(TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginDest dest, TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, TalleRex.Providers.Base.Common.KeyValue[] args)
		{
			// args is forwarded as the caller's array. A null or empty array is not rejected on
			// this side.
			ApiResponse<TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse, System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginIdentityFromMsGraph"), new { dest = dest, type = type, args = args }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same three-field payload and route.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse> GetExternalLoginIdentityFromMsGraphAsync(TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginDest dest, TalleRex.EnterpriseServer.Base.Users.ExternalLoginType type, TalleRex.Providers.Base.Common.KeyValue[] args)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ExternalLogin.ExternalLoginResponse, System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginIdentityFromMsGraph"), new { dest = dest, type = type, args = args }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Returns the int array the server sends back for userId. This client adds no filtering or
		/// ordering to it.
		/// </summary>
		public int[] GetExternalLoginUserIds(int userId)
		{
			// Like the other single-id lookups below, userId is posted bare rather than as new {
			// userId }; keep that form for this route.
			ApiResponse<System.Int32[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Int32[], System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginUserIds"), userId, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same bare userId payload.
        /// </summary>
        public async Task<int[]> GetExternalLoginUserIdsAsync(int userId)
        {
			ApiResponse<System.Int32[]> result = await SendPostRequestAsync<System.Int32[], System.Object>(EnviromentHelper.GetUri("esUsers/GetExternalLoginUserIds"), userId, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// A failed request throws instead of returning false, so a false result always comes from
		/// a successful response, not from an error.
		/// </summary>
		public bool PamEligibleIdentitiesExists(int userId)
		{
			ApiResponse<System.Boolean> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Boolean, System.Object>(EnviromentHelper.GetUri("esUsers/PamEligibleIdentitiesExists"), userId, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same bare userId payload.
        /// </summary>
        public async Task<bool> PamEligibleIdentitiesExistsAsync(int userId)
        {
			ApiResponse<System.Boolean> result = await SendPostRequestAsync<System.Boolean, System.Object>(EnviromentHelper.GetUri("esUsers/PamEligibleIdentitiesExists"), userId, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Returns UserPAMShadowGroup entries for an explicit userId. GetCurrentUserPAMShadowGroup
		/// covers the case where no id is sent, using its own route.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[] GetUserPAMShadowGroup(int userId)
		{
			// Bare userId payload, matching the other single-id lookups.
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPAMShadowGroup"), userId, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        public async Task<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> GetUserPAMShadowGroupAsync(int userId)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPAMShadowGroup"), userId, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// The parameterless calls post an empty anonymous object rather than no body. Logout,
		/// GetTwoFactorProviders and GetBrandingPoweredBy use the same pattern.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[] GetCurrentUserPAMShadowGroup()
		{
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserPAMShadowGroup"), new { }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin, also posting an empty object.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> GetCurrentUserPAMShadowGroupAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[]> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPAMShadowGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetCurrentUserPAMShadowGroup"), new { }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Same bare-userId pattern as GetUserPAMShadowGroup; only the route and element type
		/// differ.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[] GetUserPimEligibleRoles(int userId)
		{
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPimEligibleRoles"), userId, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        public async Task<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[]> GetUserPimEligibleRolesAsync(int userId)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[]> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPimEligibleRoles"), userId, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Companion to GetUserPimEligibleRoles with a group element type. Both post userId bare.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[] GetUserPimEligibleGroups(int userId)
		{
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPimEligibleGroups"), userId, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same route and payload.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[]> GetUserPimEligibleGroupsAsync(int userId)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[]> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[], System.Object>(EnviromentHelper.GetUri("esUsers/GetUserPimEligibleGroups"), userId, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Sends the user id and the whole id array in one request. For example, userId 5 with ids
		/// [3, 7] posts { userId = 5, pamShadowGroupsIds = [3, 7] }. An empty array is forwarded
		/// the same way, with no check here.
		/// </summary>
		public void UpdateUserPAMShadowGroups(int userId, int[] pamShadowGroupsIds)
		{
			ApiResponse result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateUserPAMShadowGroups"), new { userId = userId, pamShadowGroupsIds = pamShadowGroupsIds }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
		}

        /// <summary>
        /// Async twin posting the same two-field payload.
        /// </summary>
        public async Task UpdateUserPAMShadowGroupsAsync(int userId, int[] pamShadowGroupsIds)
        {
			ApiResponse result = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/UpdateUserPAMShadowGroups"), new { userId = userId, pamShadowGroupsIds = pamShadowGroupsIds }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
		}

		/// <summary>
		/// Expects no data back. Like the other void calls, it only throws if the response reports
		/// failure.
		/// </summary>
		public void Logout()
		{
			ApiResponse result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/Logout"), new { }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
		}

        /// <summary>
        /// Async twin posting the same empty object.
        /// </summary>
        public async Task LogoutAsync()
        {
			ApiResponse result = await SendPostRequestAsync(EnviromentHelper.GetUri("esUsers/Logout"), new { }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
		}

		/// <summary>
		/// No argument is sent, so the request names no user or filter.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[] GetTwoFactorProviders()
		{
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[]> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[], System.Object>(EnviromentHelper.GetUri("esUsers/GetTwoFactorProviders"), new { }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same empty payload.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[]> GetTwoFactorProvidersAsync()
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[]> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Users.TwoFactorProvider[], System.Object>(EnviromentHelper.GetUri("esUsers/GetTwoFactorProviders"), new { }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Returns the server's string as is, with no processing on this side.
		/// </summary>
		public string GetBrandingPoweredBy()
		{
			ApiResponse<System.String> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetBrandingPoweredBy"), new { }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin of the branding call.
        /// </summary>
        public async Task<string> GetBrandingPoweredByAsync()
        {
			ApiResponse<System.String> result = await SendPostRequestAsync<System.String, System.Object>(EnviromentHelper.GetUri("esUsers/GetBrandingPoweredBy"), new { }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

		/// <summary>
		/// Paging and filtering are forwarded untouched. For example, pageSize 20 and pageIndex 2
		/// arrive at the server as 20 and 2. This client neither validates them nor slices the
		/// result, so zero or negative values are not stopped here.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo> GetNotificationGroups(int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
		{
			// All five arguments travel in one anonymous object. The returned PagedData is
			// whatever page the server built.
			ApiResponse<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>> result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>, System.Object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroups"), new { userId = userId, filterValue = filterValue, orderBy = orderBy, pageSize = pageSize, pageIndex = pageIndex }, true));
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}

        /// <summary>
        /// Async twin with the same five-field payload and route.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>> GetNotificationGroupsAsync(int userId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
			ApiResponse<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>> result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.Users.NotificationGroupInfo>, System.Object>(EnviromentHelper.GetUri("esUsers/GetNotificationGroups"), new { userId = userId, filterValue = filterValue, orderBy = orderBy, pageSize = pageSize, pageIndex = pageIndex }, true);
			if (!result.IsSuccess) 
				throw result.GetException();
			else
				return result.Data;
		}


		#endregion
    }
}
