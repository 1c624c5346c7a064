/*
 * Exposes the Microsoft Online provider's user, Azure AD and API-client operations as awaitable
 * calls on a web service proxy. Each method packs its parameters into an object array in
 * declaration order and hands it, with an operation name string, to the inherited InvokeTaskAsync.
 * It then awaits the returned object array and casts its first element to the method's result
 * type. No state is kept between calls, so the methods can run in any order. They differ only in
 * operation name, argument list and cast.
 */
using System;
using System.Web.Services;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using System.Threading.Tasks;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        public async Task<ResultObject> VerifyO365DomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName)
        {
            // The result comes from the first element of the returned array. A null there passes
            // through the reference cast as null, while an object of another type throws
            // InvalidCastException.
            object[] result = await base.InvokeTaskAsync("VerifyO365Domain", new object[] { orgSettings, domainName });
            return (ResultObject)result[0];
        }

        public async Task<CreateO365UserResult> CreateO365UserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired)
        {
            // The array follows the parameter order, including the manager's principal name before
            // the manager's Azure object id. Any new parameter has to be inserted at its matching
            // position in both lists.
            object[] result = await base.InvokeTaskAsync("CreateO365User", new object[] { orgSettings, userPrincipalName, azureObjectId, orgDistinguishedName, managerPrincipalName, managerAzureObjectId, passwordNeverExpired });
            return (CreateO365UserResult)result[0];
        }

        public async Task<CreateUserInAADResult> CreateUserInAADAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired)
        {
            object[] result = await base.InvokeTaskAsync("CreateUserInAAD", new object[] { orgSettings, userPrincipalName, country, passwordNeverExpired });
            return (CreateUserInAADResult)result[0];
        }

        public async Task<UsersResponse> GetAADUsersAsync(Guid tenantId, string deltaUrl)
        {
            // deltaUrl is forwarded unchanged, so the caller chooses the string sent on each call.
            object[] result = await base.InvokeTaskAsync("GetAADUsers", new object[] { tenantId, deltaUrl });
            return (UsersResponse)result[0];
        }

        public async Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User> GetAADUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            object[] result = await base.InvokeTaskAsync("GetAADUser", new object[] { o365Settings, userPrincipalName });
            return (TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User)result[0];
        }

        public async Task SetAADUserDatePropertyAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, DateTime value)
        {
            // Only completion is awaited here. The returned array is discarded because this method
            // has no result.
            await base.InvokeTaskAsync("SetAADUserDateProperty", new object[] { o365Settings, userPrincipalName, propertyName, value });
        }

        public async Task<UserStrongAuthentication[]> GetAADUsersStrongAuthenticationDataAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings)
        {
            object[] result = await base.InvokeTaskAsync("GetAADUsersStrongAuthenticationData", new object[] { orgSettings });
            // The first element is cast as a whole, so it must itself be a
            // UserStrongAuthentication array rather than a single item.
            return (UserStrongAuthentication[])result[0];
        }

        public async Task<IntResult> RemoveO365UserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
        {
            object[] result = await base.InvokeTaskAsync("RemoveO365User", new object[] { orgSettings, userPrincipalName, azureObjectId });
            return (IntResult)result[0];
        }

        public async Task<O365ApiClientCredentialResult> GetO365ApiClientCredentialAsync(Guid? tenantId)
        {
            // Boxing a Guid? that has no value puts a null reference into the array, so a missing
            // tenant id is sent as null rather than Guid.Empty.
            object[] result = await base.InvokeTaskAsync("GetO365ApiClientCredential", new object[] { tenantId });
            return (O365ApiClientCredentialResult)result[0];
        }

        public async Task<StringResultObject> RegenerateO365ApiClientCredentialAsync(Guid? tenantId)
        {
            // Regeneration, removal and registration below all take the same single nullable
            // tenant id and differ only in operation name and result cast.
            object[] result = await base.InvokeTaskAsync("RegenerateO365ApiClientCredential", new object[] { tenantId });
            return (StringResultObject)result[0];
        }

        public async Task<ResultObject> RemoveO365ApiClientCredentialAsync(Guid? tenantId)
        {
            object[] result = await base.InvokeTaskAsync("RemoveO365ApiClientCredential", new object[] { tenantId });
            return (ResultObject)result[0];
        }

        public async Task<O365RegisterNewApiClientResult> RegisterNewO365ApiClientAsync(Guid? tenantId)
        {
            object[] result = await base.InvokeTaskAsync("RegisterNewO365ApiClient", new object[] { tenantId });
            return (O365RegisterNewApiClientResult)result[0];
        }
    }
}
