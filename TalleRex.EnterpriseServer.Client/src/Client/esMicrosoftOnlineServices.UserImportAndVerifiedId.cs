/*
 * Exposes client calls for the esMicrosoftOnlineServices routes: importing O365/AAD users, setting
 * external email, enabling or disabling users, changing licenses and service plans, and managing
 * Verified ID credentials. Each call builds its URI from the route name with
 * EnviromentHelper.GetUri and posts its arguments as JSON through the inherited
 * SendPostRequestAsync. It then either returns response.Data or throws the exception the response
 * carries. Most operations come as a pair, one awaiting the request and one blocking on it through
 * AsyncHelpers.RunSync, and both must keep the same route and argument set to reach one endpoint.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Returns the server's IntResult wrapper rather than a bare int. Only a response whose
        /// IsSuccess is false raises here; any status carried inside the returned IntResult is left
        /// for the caller to check.
        /// </summary>
        public async Task<IntResult> ImportO365UsersAsync(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            // The anonymous object's member names become the JSON field names in the request body,
            // so renaming one changes what the endpoint receives even though the C# call still
            // compiles.
            var response = await SendPostRequestAsync<IntResult, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ImportO365Users"), 
                args: new
                {
                    itemId = itemId,
                    accounts = accounts,
                    locationId = locationId,
                    serviceLevelId = serviceLevelId,
                    selectedUser = selectedUser,
                    forceResetPassword = forceResetPassword,
                }, 
                useJsonSerialization: true
            );
            
            // A failed request is turned into the exception from GetException instead of returning
            // default data, so a caller only ever gets Data from a response marked successful.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Null accounts or selectedUser values are sent as given, since this side checks no
            // arguments before posting.
            return response.Data;
        }

        /// <summary>
        /// Blocking counterpart to RunImportAADUsersTaskAsync with the same arguments as
        /// ImportO365UsersAsync. It returns a plain int read from the response instead of an
        /// IntResult.
        /// </summary>
        public int RunImportAADUsersTask(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            // RunSync holds the calling thread until the posted request completes. The caller gets
            // the same result or exception as from the async form, but waits out the whole round
            // trip on its own thread.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunImportAADUsersTask"), 
                args: new
                {
                    itemId = itemId,
                    accounts = accounts,
                    locationId = locationId,
                    serviceLevelId = serviceLevelId,
                    selectedUser = selectedUser,
                    forceResetPassword = forceResetPassword,
                }, 
                useJsonSerialization: true
            ));
            
            // Failure surfaces as an exception rather than a sentinel value, so callers cannot
            // mistake a failed call for a returned 0.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Must keep the same route and argument set as RunImportAADUsersTask so both forms reach
        /// one endpoint and yield the same int.
        /// </summary>
        public async Task<int> RunImportAADUsersTaskAsync(int itemId, ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser, bool forceResetPassword)
        {
            var response = await SendPostRequestAsync<int, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunImportAADUsersTask"), 
                args: new
                {
                    itemId = itemId,
                    accounts = accounts,
                    locationId = locationId,
                    serviceLevelId = serviceLevelId,
                    selectedUser = selectedUser,
                    forceResetPassword = forceResetPassword,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Uses the non-generic SendPostRequestAsync because no result is read back. The caller
        /// learns of success only because no exception is thrown.
        /// </summary>
        public void SetExternalEmail(int itemId, int accountId, string userPrincipalName, string primaryEmailAddress)
        {
            // Both userPrincipalName and primaryEmailAddress are forwarded as given, with no
            // format check on this side.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetExternalEmail"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                    userPrincipalName = userPrincipalName,
                    primaryEmailAddress = primaryEmailAddress,
                }, 
                useJsonSerialization: true
            ));
            
            // With no Data to return, this check is the only failure signal. Without it, a
            // rejected request would return normally and look like a success.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Async pair of SetExternalEmail, posting the same four fields to the same route.
        /// </summary>
        public async Task SetExternalEmailAsync(int itemId, int accountId, string userPrincipalName, string primaryEmailAddress)
        {
            var response = await SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetExternalEmail"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                    userPrincipalName = userPrincipalName,
                    primaryEmailAddress = primaryEmailAddress,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Returns the bool from Data. A false answer and a failed call stay distinct, because a
        /// failed call throws instead of returning false.
        /// </summary>
        public bool O365UserHasMailbox(int itemId, string userPrincipalName)
        {
            // Only itemId and userPrincipalName are sent; no accountId is involved in this lookup.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365UserHasMailbox"), 
                args: new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of O365UserHasMailbox. Awaiting it gives either the server's bool or the
        /// exception from GetException.
        /// </summary>
        public async Task<bool> O365UserHasMailboxAsync(int itemId, string userPrincipalName)
        {
            var response = await SendPostRequestAsync<bool, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/O365UserHasMailbox"), 
                args: new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Keyed by accountId alone, unlike the enabling and email calls that also send an itemId.
        /// azureObjectId is passed through unchanged.
        /// </summary>
        public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateExchangeAccountAzureObjectId"), 
                args: new
                {
                    accountId = accountId,
                    azureObjectId = azureObjectId,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Async pair of UpdateExchangeAccountAzureObjectId. Like the blocking form, its only
        /// output is whether it throws.
        /// </summary>
        public async Task UpdateExchangeAccountAzureObjectIdAsync(int accountId, string azureObjectId)
        {
            var response = await SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/UpdateExchangeAccountAzureObjectId"), 
                args: new
                {
                    accountId = accountId,
                    azureObjectId = azureObjectId,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Addresses the user by accountId. SetO365UserEnablingByUpn below addresses the user by
        /// userPrincipalName and azureObjectId instead, through a separate route.
        /// </summary>
        public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
        {
            // The enabled flag is sent as a JSON boolean. The same call both enables and disables,
            // depending on its value.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365UserEnabling"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                    enabled = enabled,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Async pair of SetO365UserEnabling, using the same route and the same three fields.
        /// </summary>
        public async Task SetO365UserEnablingAsync(int itemId, int accountId, bool enabled)
        {
            var response = await SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365UserEnabling"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                    enabled = enabled,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Sends userPrincipalName and azureObjectId together with itemId and enabled. Changing
        /// which identifiers are sent changes how the endpoint is asked to locate the user.
        /// </summary>
        public void SetO365UserEnablingByUpn(int itemId, string userPrincipalName, string azureObjectId, bool enabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365UserEnablingByUpn"), 
                args: new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                    azureObjectId = azureObjectId,
                    enabled = enabled,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Async pair of SetO365UserEnablingByUpn. Its field names must match the blocking form for
        /// the two to stay interchangeable.
        /// </summary>
        public async Task SetO365UserEnablingByUpnAsync(int itemId, string userPrincipalName, string azureObjectId, bool enabled)
        {
            var response = await SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetO365UserEnablingByUpn"), 
                args: new
                {
                    itemId = itemId,
                    userPrincipalName = userPrincipalName,
                    azureObjectId = azureObjectId,
                    enabled = enabled,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// The actionsData strings are forwarded as given, so their layout is whatever the endpoint
        /// expects. The returned ChangeO365LicenseResultObject array comes straight from Data, and
        /// no itemId is sent.
        /// </summary>
        public ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            // The generic arguments fix the deserialized type. If the endpoint's reply shape
            // changes, this type must change in both this method and its async pair.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ChangeO365LicenseResultObject[], object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365UsersLicenses"), 
                args: new
                {
                    actionsData = actionsData,
                    selectedUser = selectedUser,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of ChangeO365UsersLicenses, posting the same actionsData and selectedUser
        /// object.
        /// </summary>
        public async Task<ChangeO365LicenseResultObject[]> ChangeO365UsersLicensesAsync(string[] actionsData, UserInfo selectedUser)
        {
            var response = await SendPostRequestAsync<ChangeO365LicenseResultObject[], object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365UsersLicenses"), 
                args: new
                {
                    actionsData = actionsData,
                    selectedUser = selectedUser,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Adds itemId to the license-change arguments and returns a single int from Data instead
        /// of the per-change result array.
        /// </summary>
        public int RunChangeO365LicensesTask(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            // The body carries itemId, actionsData and selectedUser. Dropping itemId would change
            // the request while still compiling.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunChangeO365LicensesTask"), 
                args: new
                {
                    itemId = itemId,
                    actionsData = actionsData,
                    selectedUser = selectedUser,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of RunChangeO365LicensesTask, with the same route, fields and int result.
        /// </summary>
        public async Task<int> RunChangeO365LicensesTaskAsync(int itemId, string[] actionsData, UserInfo selectedUser)
        {
            var response = await SendPostRequestAsync<int, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunChangeO365LicensesTask"), 
                args: new
                {
                    itemId = itemId,
                    actionsData = actionsData,
                    selectedUser = selectedUser,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Unlike the other calls, actionsData itself is the args value rather than a member of an
        /// anonymous object. For ["a","b"] the body is the bare array ["a","b"], not
        /// {"actionsData":["a","b"]}. Wrapping it would change the body shape the endpoint reads.
        /// </summary>
        public ChangeO365LicenseResultObject[] ChangeO365UsersServicePlans(string[] actionsData)
        {
            // Returns the same ChangeO365LicenseResultObject array type as
            // ChangeO365UsersLicenses, but no selectedUser or itemId is sent.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ChangeO365LicenseResultObject[], object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365UsersServicePlans"), 
                args: actionsData, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of ChangeO365UsersServicePlans. It must also pass the array bare to produce
        /// the same body.
        /// </summary>
        public async Task<ChangeO365LicenseResultObject[]> ChangeO365UsersServicePlansAsync(string[] actionsData)
        {
            var response = await SendPostRequestAsync<ChangeO365LicenseResultObject[], object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ChangeO365UsersServicePlans"), 
                args: actionsData, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns the VerifiedIdCredentialInfo deserialized from Data. The type is written fully
        /// qualified at each use.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo CreateVerifiedIdIssuanceRequest(int itemId, int accountId)
        {
            // Only itemId and accountId are sent. Whatever the credential info holds comes
            // entirely from the endpoint's reply.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateVerifiedIdIssuanceRequest"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of CreateVerifiedIdIssuanceRequest, with the same route and arguments.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo> CreateVerifiedIdIssuanceRequestAsync(int itemId, int accountId)
        {
            var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateVerifiedIdIssuanceRequest"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Has the same arguments and return type as CreateVerifiedIdIssuanceRequest and differs
        /// only in its route string. Swapping the two routes would compile without any error.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo GetVerifiedIdStatus(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetVerifiedIdStatus"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of GetVerifiedIdStatus, returning the same VerifiedIdCredentialInfo type.
        /// </summary>
        public async Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo> GetVerifiedIdStatusAsync(int itemId, int accountId)
        {
            var response = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.VerifiedIdCredentialInfo, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetVerifiedIdStatus"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Takes the same itemId and accountId pair as the other Verified ID calls but reads
        /// nothing back. A normal return is its only sign of success.
        /// </summary>
        public void ResetVerifiedId(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetVerifiedId"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// Async pair of ResetVerifiedId, posting the same two fields.
        /// </summary>
        public async Task ResetVerifiedIdAsync(int itemId, int accountId)
        {
            var response = await SendPostRequestAsync(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetVerifiedId"), 
                args: new
                {
                    itemId = itemId,
                    accountId = accountId,
                }, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

        }

        /// <summary>
        /// itemId is the args value itself, so the body is a bare JSON number. For itemId 42 the
        /// body is 42, not {"itemId":42}.
        /// </summary>
        public bool IsVerifiedIdConfigured(int itemId)
        {
            // The reply is read as a bool. A failed request throws instead of reporting false, so
            // false here always comes from the server.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsVerifiedIdConfigured"), 
                args: itemId, 
                useJsonSerialization: true
            ));
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async pair of IsVerifiedIdConfigured. It must also send itemId bare to produce the same
        /// body.
        /// </summary>
        public async Task<bool> IsVerifiedIdConfiguredAsync(int itemId)
        {
            var response = await SendPostRequestAsync<bool, object>(
                uri: this.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsVerifiedIdConfigured"), 
                args: itemId, 
                useJsonSerialization: true
            );
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
