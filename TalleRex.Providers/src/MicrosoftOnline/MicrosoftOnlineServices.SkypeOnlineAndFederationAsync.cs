/*
 * Exposes asynchronous Skype Online, federation, billing-application and mailbox-signature
 * operations on the proxy. Each method packs its parameters into an object array, awaits
 * InvokeTaskAsync with an operation name string, and casts the first element of the returned array
 * to its declared result type. The methods keep no state of their own and need no call order,
 * since each is a single awaited call. Methods that return a bare Task await the call but ignore
 * the returned array.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using System;
    using System.Threading.Tasks;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.CodeDom.Compiler;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using TalleRex.Providers.ExchangeOnlineServices;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        /// <summary>
        /// The array items follow the parameter order because they are passed by position, not by
        /// name, so adding or reordering a parameter means changing the array to match.
        /// </summary>
        public async Task<BoolResult> RemoveCSPBillingUsageApplicationFromTenantAsync(OrganizationO365Settings o365Settings)
        {
            object[] results = await this.InvokeTaskAsync("RemoveCSPBillingUsageApplicationFromTenant", new object[] { o365Settings });
            // Only the first element is read, and a cast of an element that is not a BoolResult
            // throws InvalidCastException.
            return ((BoolResult)(results[0]));
        }

        public async Task SetMailboxSignatureAsync(string identity, string signatureHtml, string signatureText, ExchangeOnlineCredentials credentials)
        {
            // Awaiting lets any exception from the call reach the caller, but the results array is
            // discarded because nothing is returned.
            object[] results = await this.InvokeTaskAsync("SetMailboxSignature", new object[] { identity, signatureHtml, signatureText, credentials });
        }

        public async Task<SkypeOnlineUser[]> GetSkypeOnlineUsersAsync(OrganizationO365Settings o365Settings)
        {
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUsers", new object[] { o365Settings });
            return ((SkypeOnlineUser[])(results[0]));
        }

        /// <summary>
        /// Even with both a principal name and an object id, the result is an array, so callers
        /// index into it rather than receiving one user.
        /// </summary>
        public async Task<SkypeOnlineUser[]> GetSkypeOnlineUserAsync(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId)
        {
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUser", new object[] { o365Settings, userPrincipalName, objectId });
            return ((SkypeOnlineUser[])(results[0]));
        }

        public async Task<BoolResult> SetSkypeOnlineUserPlanAsync(
            OrganizationO365Settings o365Settings, 
            string organizationId,
            string userPrincipalName, 
            string azureObjectId, 
            SkypeOnlineUserPlan plan)
        {
            // The arguments are listed one per line in parameter order, and swapping two of them
            // would send values in the wrong positions.
            object[] results = await this.InvokeTaskAsync(
                "SetSkypeOnlineUserPlan", 
                new object[] { 
                    o365Settings, 
                    organizationId,
                    userPrincipalName,
                    azureObjectId,
                    plan});
            return ((BoolResult)(results[0]));
        }

        public async Task<string[]> GetSkypeOnlinePolicyListAsync(OrganizationO365Settings o365Settings, LyncPolicyType type, string name)
        {
            // The type and name values are forwarded unchanged, and the first result element is
            // cast to a string array.
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlinePolicyList", new object[] {o365Settings, type, name});
            return ((string[])(results[0]));
        }

        public async Task<SkypeOnlineUser> GetSkypeOnlineUserGeneralSettingsAsync(OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId)
        {
            object[] results = await this.InvokeTaskAsync("GetSkypeOnlineUserGeneralSettings", new object[] { o365Settings, organizationId, userPrincipalName, azureObjectId });
            return ((SkypeOnlineUser)(results[0]));
        }

        public async Task<TenantFederationSettings> GetFederationSettingsAsync(OrganizationO365Settings o365Settings)
        {
            object[] results = await this.InvokeTaskAsync("GetFederationSettings", new object[] { o365Settings });
            return ((TenantFederationSettings)(results[0]));
        }

        /// <summary>
        /// The settings returned are the ones given back by the call, not the federationSettings
        /// argument, so callers should use the returned object.
        /// </summary>
        public async Task<TenantFederationSettings> SetFederationSettingsAsync(OrganizationO365Settings o365Settings, TenantFederationSettings federationSettings)
        {
            object[] results = await this.InvokeTaskAsync("SetFederationSettings", new object[] { o365Settings, federationSettings });
            return ((TenantFederationSettings)(results[0]));
        }

        /// <summary>
        /// Setting the access type returns the federation domain list that comes back as the first
        /// result element.
        /// </summary>
        public async Task<FederationDomain[]> SetFederationExternalAccessTypeAsync(OrganizationO365Settings o365Settings, FederationExternalAccessType accessType)
        {
            object[] results = await this.InvokeTaskAsync("SetFederationExternalAccessType", new object[] { o365Settings, accessType });
            return ((FederationDomain[])(results[0]));
        }

        public async Task SetFederationAllowPublicUsersAsync(OrganizationO365Settings o365Settings, bool allowPublicUsers)
        {
            // allowPublicUsers is boxed into the object array like any value-type argument, and
            // the result is ignored.
            object[] results = await this.InvokeTaskAsync("SetFederationAllowPublicUsers", new object[] { o365Settings, allowPublicUsers });
        }

        /// <summary>
        /// This is the read-only counterpart of SetFederationExternalAccessTypeAsync and returns
        /// the same FederationDomain array type.
        /// </summary>
        public async Task<FederationDomain[]> GetFederationDomainsAsync(OrganizationO365Settings o365Settings)
        {
            object[] results = await this.InvokeTaskAsync("GetFederationDomains", new object[] { o365Settings });
            return ((FederationDomain[])(results[0]));
        }
    }
}
