/*
 * Exposes remote operations on Microsoft online tenant applications as HTTP POST calls. The
 * operations cover credential regeneration, API client registration, refresh-token exchange, API
 * permission and role changes, permission-scope lookup and email auth method creation. Each method
 * builds a relative path under esMicrosoftOnlineServices and sends an int id, or an anonymous
 * object holding it and the other arguments, through SendPostRequestAsync. The Async methods await
 * that call, while the blocking ones run the same call through AsyncHelpers.RunSync. Every method
 * throws whatever GetException supplies when IsSuccess is false, and otherwise returns Data or
 * nothing. The class keeps no fields here, and nothing in this code needs the methods called in
 * any particular order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
namespace TalleRex.EnterpriseServer.Client
{
    //Generated client proxy for esMicrosoftOnlineServices
    public partial class esMicrosoftOnlineServices: TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Sync based RegenerateO365ApiClientCredential
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.ResultObjects.ResultObject RegenerateO365ApiClientCredential(int itemId)
        {
            // RunSync is given a lambda that produces the same task the Async twin awaits, and it
            // returns the finished response, so this call does not return until the POST
            // completes. With a single argument, itemId becomes the whole body instead of being
            // wrapped in an object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RegenerateO365ApiClientCredential"),
                itemId, true));
            // IsSuccess is the only gate: false throws, true returns Data. The returned
            // ResultObject is not inspected here, so anything it reports is left for the caller to
            // check.
            if (!response.IsSuccess)
            {
                // The exception object comes ready-made from the response and is thrown as is, so
                // its type and message are whatever GetException supplies.
                throw response.GetException();
            }
            // The ! operator only silences the nullable warning and adds no runtime check, so a
            // null Data would reach the caller despite the non-nullable return type.
            return response.Data!;
        }
        
        /// <summary>
        /// Async based RegenerateO365ApiClientCredential
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> RegenerateO365ApiClientCredentialAsync(int itemId)
        {
            // This uses the same path, body and trailing flag as the blocking version above, but
            // the task is awaited instead of run through RunSync.
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RegenerateO365ApiClientCredential"),
                itemId, true);
            if (!response.IsSuccess)
            {
                // Inside an async method this throw is stored in the returned Task, so callers see
                // it only when they await the task, not at the moment of the call.
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based O365RegisterNewApiClient
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId)
        {
            // The first type argument sets the type of response.Data, here
            // O365RegisterNewApiClientResult. The second, dynamic?, is the body type, which is why
            // either a bare int or an anonymous object can be passed.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/O365RegisterNewApiClient"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is returned under ! with no null check, the same as the ResultObject-returning
            // methods.
            return response.Data!;
        }
        
        /// <summary>
        /// Async based O365RegisterNewApiClient
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult> O365RegisterNewApiClientAsync(int itemId)
        {
            // The async twin sends an identical request, so changes to the path or body must be
            // made in both methods to keep them in step.
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/O365RegisterNewApiClient"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based AdjustTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="refreshToken"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.ResultObjects.ResultObject AdjustTenantApplication(int itemId, string refreshToken)
        {
            // The anonymous type takes its member names from the parameters, so renaming a
            // parameter also renames the member handed to SendPostRequestAsync. For example,
            // itemId 5 and refreshToken "t" give an object with itemId = 5 and refreshToken = "t".
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AdjustTenantApplication"),
                new { itemId, refreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }
        
        /// <summary>
        /// Async based AdjustTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="refreshToken"></param>
        ///
        /// <returns></returns>
        public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> AdjustTenantApplicationAsync(int itemId, string refreshToken)
        {
            // This sends the same two-member body as the blocking version, so both must change
            // together if a member is added or renamed.
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AdjustTenantApplication"),
                new { itemId, refreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based GetTenantAdminRefreshToken
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantId"></param>
        /// <param name="authorizationCode"></param>
        /// <param name="redirectUri"></param>
        ///
        /// <returns></returns>
        public string? GetTenantAdminRefreshToken(int itemId, string tenantId, string authorizationCode, string redirectUri)
        {
            // All four arguments travel in one anonymous object whose members are named itemId,
            // tenantId, authorizationCode and redirectUri. The result type is string?, so no ! is
            // needed below.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string?, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetTenantAdminRefreshToken"),
                new { itemId, tenantId, authorizationCode, redirectUri }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // This returns without !, because string? already admits null: a successful response
            // can still hand back null, and callers must allow for it.
            return response.Data;
        }
        
        /// <summary>
        /// Async based GetTenantAdminRefreshToken
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantId"></param>
        /// <param name="authorizationCode"></param>
        /// <param name="redirectUri"></param>
        ///
        /// <returns></returns>
        public async Task<string?> GetTenantAdminRefreshTokenAsync(int itemId, string tenantId, string authorizationCode, string redirectUri)
        {
            // The awaited form of the token request uses the same four-member body and also
            // returns a possibly null string.
            var response = await SendPostRequestAsync<string?, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetTenantAdminRefreshToken"),
                new { itemId, tenantId, authorizationCode, redirectUri }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sync based CheckApplicationExistence
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public bool CheckApplicationExistence(int itemId)
        {
            // The result type is bool, a value type, so Data always holds a bool after a
            // successful response.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/CheckApplicationExistence"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // A failed request throws instead of returning false, so false here comes only from a
            // response whose IsSuccess was true.
            return response.Data;
        }
        
        /// <summary>
        /// Async based CheckApplicationExistence
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<bool> CheckApplicationExistenceAsync(int itemId)
        {
            // The awaited form also returns false only on a successful response; request failure
            // surfaces as the thrown exception when the task is awaited.
            var response = await SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/CheckApplicationExistence"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sync based AddApplicationApiPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="permissionsScope"></param>
        ///
        public void AddApplicationApiPermissions(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope permissionsScope)
        {
            // The overload with one type argument gives no result type, so the response serves
            // only to check IsSuccess and the method returns nothing. The
            // TenantAppPermissionsScope value travels inside the anonymous object next to itemId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddApplicationApiPermissions"),
                new { itemId, permissionsScope }, true));
            // Without this check a failed call would go unnoticed, because a void method has no
            // return value that could report it.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based AddApplicationApiPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="permissionsScope"></param>
        ///
        public async System.Threading.Tasks.Task AddApplicationApiPermissionsAsync(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope permissionsScope)
        {
            // The awaited twin sends the same itemId-plus-permissionsScope body, and its Task
            // completes without a value.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddApplicationApiPermissions"),
                new { itemId, permissionsScope }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based AddApplicationApiPermissionsOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="permissionsScope"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public void AddApplicationApiPermissionsOnBehalfOfTenantAdmin(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken)
        {
            // This is the same request as AddApplicationApiPermissions but on a different path,
            // with tenantAdminRefreshToken as a third body member. GetTenantAdminRefreshToken
            // returns string?, so a value taken from it can need a null check before it is passed
            // to this non-nullable string parameter.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddApplicationApiPermissionsOnBehalfOfTenantAdmin"),
                new { itemId, permissionsScope, tenantAdminRefreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based AddApplicationApiPermissionsOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="permissionsScope"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public async System.Threading.Tasks.Task AddApplicationApiPermissionsOnBehalfOfTenantAdminAsync(int itemId, TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope permissionsScope, string tenantAdminRefreshToken)
        {
            // The body has three members named after the parameters, and the path differs from the
            // plain variant only by the OnBehalfOfTenantAdmin suffix.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddApplicationApiPermissionsOnBehalfOfTenantAdmin"),
                new { itemId, permissionsScope, tenantAdminRefreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based RemoveApplicationApiPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public bool RemoveApplicationApiPermissions(int itemId)
        {
            // Only itemId is sent, as a bare int, and the bool in Data is returned after the
            // success check.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RemoveApplicationApiPermissions"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // As with CheckApplicationExistence, false here means a successful response carrying
            // false, not a failed request.
            return response.Data;
        }
        
        /// <summary>
        /// Async based RemoveApplicationApiPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<bool> RemoveApplicationApiPermissionsAsync(int itemId)
        {
            // The awaited variant returns the same bool; any failure shows up as the exception
            // when the task is awaited.
            var response = await SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RemoveApplicationApiPermissions"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sync based RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        /// <returns></returns>
        public bool RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin(int itemId, string tenantAdminRefreshToken)
        {
            // This variant wraps itemId and tenantAdminRefreshToken in an anonymous object, unlike
            // the plain remove call, which sends the int alone.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// Async based RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        /// <returns></returns>
        public async Task<bool> RemoveApplicationApiPermissionsOnBehalfOfTenantAdminAsync(int itemId, string tenantAdminRefreshToken)
        {
            // The same two-member body is sent here; keep it in step with the blocking version.
            var response = await SendPostRequestAsync<bool, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RemoveApplicationApiPermissionsOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sync based RegenerateApplicationCredentials
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public void RegenerateApplicationCredentials(int itemId)
        {
            // This is a separate path from RegenerateO365ApiClientCredential, and it returns
            // nothing instead of a ResultObject, so the two are not interchangeable.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RegenerateApplicationCredentials"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based RegenerateApplicationCredentials
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public async System.Threading.Tasks.Task RegenerateApplicationCredentialsAsync(int itemId)
        {
            // The awaited form only checks IsSuccess; the Task completes without a value when the
            // call succeeds.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RegenerateApplicationCredentials"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based GetMissingMailboxArchiveExportPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public string[] GetMissingMailboxArchiveExportPermissions(int itemId)
        {
            // Data is typed string[] and comes back under !, so an empty array and a null Data are
            // both passed on unchanged.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetMissingMailboxArchiveExportPermissions"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // No copy or filtering is done here; the caller receives the array instance held in
            // response.Data.
            return response.Data!;
        }
        
        /// <summary>
        /// Async based GetMissingMailboxArchiveExportPermissions
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<string[]> GetMissingMailboxArchiveExportPermissionsAsync(int itemId)
        {
            // The awaited variant returns the same string[] under the same unchecked ! rule.
            var response = await SendPostRequestAsync<string[], dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetMissingMailboxArchiveExportPermissions"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based GetApiPermissionsScope
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope GetApiPermissionsScope(int itemId)
        {
            // This returns TenantAppPermissionsScope, the same type that
            // AddApplicationApiPermissions takes, so a scope read here can be passed straight to
            // that method.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetApiPermissionsScope"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }
        
        /// <summary>
        /// Async based GetApiPermissionsScope
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        /// <returns></returns>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope> GetApiPermissionsScopeAsync(int itemId)
        {
            // The awaited twin sends the bare itemId and returns the scope under !.
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetApiPermissionsScope"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based GetApiPermissionsScopeOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope GetApiPermissionsScopeOnBehalfOfTenantAdmin(int itemId, string tenantAdminRefreshToken)
        {
            // This is the scope lookup with tenantAdminRefreshToken added, sent together with
            // itemId as a two-member anonymous object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetApiPermissionsScopeOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }
        
        /// <summary>
        /// Async based GetApiPermissionsScopeOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        /// <returns></returns>
        public async Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope> GetApiPermissionsScopeOnBehalfOfTenantAdminAsync(int itemId, string tenantAdminRefreshToken)
        {
            // The same path and body as the blocking variant; the scope comes back under ! with no
            // null check.
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.TenantAppPermissionsScope, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetApiPermissionsScopeOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data!;
        }

        /// <summary>
        /// Sync based AssignRolesForTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public void AssignRolesForTenantApplication(int itemId)
        {
            // A bare itemId is the body and no result is read, so success means only that
            // IsSuccess was true.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AssignRolesForTenantApplication"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based AssignRolesForTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public async System.Threading.Tasks.Task AssignRolesForTenantApplicationAsync(int itemId)
        {
            // Awaiting the returned Task is the only way to observe a failure, because the method
            // has no result.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AssignRolesForTenantApplication"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based AssignRolesForTenantApplicationOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public void AssignRolesForTenantApplicationOnBehalfOfTenantAdmin(int itemId, string tenantAdminRefreshToken)
        {
            // The tenantAdminRefreshToken goes next to itemId in the anonymous object, as in the
            // other OnBehalfOfTenantAdmin methods.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AssignRolesForTenantApplicationOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based AssignRolesForTenantApplicationOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public async System.Threading.Tasks.Task AssignRolesForTenantApplicationOnBehalfOfTenantAdminAsync(int itemId, string tenantAdminRefreshToken)
        {
            // The awaited form uses the same two-member body and the same path suffix as the
            // blocking version.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AssignRolesForTenantApplicationOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based DeleteRolesForTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public void DeleteRolesForTenantApplication(int itemId)
        {
            // This sends the same kind of bare-itemId body as AssignRolesForTenantApplication, but
            // to the DeleteRolesForTenantApplication path.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/DeleteRolesForTenantApplication"),
                itemId, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based DeleteRolesForTenantApplication
        /// </summary>
        ///
        /// <param name="itemId"></param>
        ///
        public async System.Threading.Tasks.Task DeleteRolesForTenantApplicationAsync(int itemId)
        {
            // The awaited twin returns a Task with no value and throws on failure once it is
            // awaited.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/DeleteRolesForTenantApplication"),
                itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public void DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin(int itemId, string tenantAdminRefreshToken)
        {
            // This is the two-member body variant for deleting roles and mirrors
            // AssignRolesForTenantApplicationOnBehalfOfTenantAdmin.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Async based DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin
        /// </summary>
        ///
        /// <param name="itemId"></param>
        /// <param name="tenantAdminRefreshToken"></param>
        ///
        public async System.Threading.Tasks.Task DeleteRolesForTenantApplicationOnBehalfOfTenantAdminAsync(int itemId, string tenantAdminRefreshToken)
        {
            // The same request as the blocking version; keep the path and members identical when
            // changing either method.
            var response = await SendPostRequestAsync<dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/DeleteRolesForTenantApplicationOnBehalfOfTenantAdmin"),
                new { itemId, tenantAdminRefreshToken }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sync based CreateEmailAuthMethod
        /// </summary>
        ///
        /// <param name="orgItemId"></param>
        /// <param name="userPrincipalName"></param>
        /// <param name="emailAddress"></param>
        ///
        /// <returns></returns>
        public TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods.EmailAuthMethod CreateEmailAuthMethod(int orgItemId, string userPrincipalName, string emailAddress)
        {
            // The id parameter is named orgItemId here, so the body member is orgItemId rather
            // than itemId, alongside userPrincipalName and emailAddress.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods.EmailAuthMethod, dynamic?>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/CreateEmailAuthMethod"),
                new { orgItemId, userPrincipalName, emailAddress }, true));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // The EmailAuthMethod is returned under !, so a null Data from a successful response
            // is not caught here.
            return response.Data!;
        }
    }
}
