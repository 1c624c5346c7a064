/*
 * Wraps a set of remote operations behind typed async methods. Each method puts its parameters, in
 * declared order, into an object array and hands it with an operation-name string to the inherited
 * InvokeTaskAsync. It then awaits the call and casts the first element of the returned array to
 * its own return type. The methods share no state of their own beyond the base proxy, and none
 * needs to be called before another.
 */
namespace TalleRex.Providers.MicrosoftOnline
{
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Threading.Tasks;
    using TalleRex.Core.Web;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ExchangeOnlineServices;
    using System.Diagnostics.CodeAnalysis;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// The attribute only silences code-analysis rule CA2342 for this member and has no runtime
        /// effect; the same holds for every method below.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task RemoveDevice(ExchangeOnlineCredentials credentials, string id) {
            // The result array is not read, so any values it returns are dropped; an exception
            // from InvokeTaskAsync reaches the caller through the returned Task.
            await this.InvokeTaskAsync("RemoveDevice", new object[] {
                        credentials,
                        id});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<ExchangeOnlineMailboxStorageUsageDetailed> GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled) {
            // The array holds positions, not names, so its order must match the operation's
            // parameters; swapping mailboxName and archiveDatabase would compile but send each
            // value in the other's place. litigationHoldEnabled is boxed into the array.
            object[] results = await this.InvokeTaskAsync("GetMailboxStorageUsageDetailed", new object[] {
                        credentials,
                        mailboxName,
                        archiveDatabase,
                        litigationHoldEnabled});
            // Only results[0] is read: an empty array throws IndexOutOfRangeException, a value of
            // another type throws InvalidCastException, and a null element comes back as null.
            return ((ExchangeOnlineMailboxStorageUsageDetailed)(results[0]));
        }

        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList> GetServiceInformationForTenant(OrganizationO365Settings settings, string locale) {
            // Neither settings nor locale is checked here, so a null or malformed value is
            // forwarded as is.
            object[] results = await this.InvokeTaskAsync("GetServiceInformationForTenant", new object[] {
                        settings,
                        locale});
            // The cast is to a reference type, so a null first element is returned to the caller
            // as null rather than throwing.
            return ((TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList> GetEventsForTenant(OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.EventType[] eventTypes, int pastDays, string locale) {
            // pastDays is sent unchanged with no range check, so 0 or a negative number reaches
            // the remote side as given; eventTypes goes as one array argument.
            object[] results = await this.InvokeTaskAsync("GetEventsForTenant", new object[] {
                        settings,
                        eventTypes,
                        pastDays,
                        locale});
            return ((TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[]> GetO365OneDrivesInfo(OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            // The whole usersPrincipalNames array is a single element of the argument array, so an
            // empty or null array is forwarded as one value, not expanded.
            object[] results = await this.InvokeTaskAsync("GetO365OneDrivesInfo", new object[] {
                        o365Settings,
                        usersPrincipalNames});
            // The cast yields the array reference itself; a caller should allow for a null result
            // before indexing it.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo> GetUserPasswordExpiryInfo(OrganizationO365Settings o365Settings, string userPrincipalName) {
            // The operation name must match the remote name exactly, since it is the only thing
            // that selects the call.
            object[] results = await this.InvokeTaskAsync("GetUserPasswordExpiryInfo", new object[] {
                        o365Settings,
                        userPrincipalName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[]> GetO365OneDrivesInfoWithItemsNumber(OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            // Argument shape is identical to GetO365OneDrivesInfo, and only the name string tells
            // the two calls apart, so a wrong string here would silently return the other result.
            object[] results = await this.InvokeTaskAsync("GetO365OneDrivesInfoWithItemsNumber", new object[] {
                        o365Settings,
                        usersPrincipalNames});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo> GetPartnerPasswordExpiryInfo() {
            // An empty argument array is sent because this operation takes no parameters; adding
            // an element would no longer match it.
            object[] results = await this.InvokeTaskAsync("GetPartnerPasswordExpiryInfo", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<bool> OrgAdminImpersonationAssignmentIfNotYet(OrganizationO365Settings o365Settings) {
            // o365Settings is the single argument, wrapped in a one-element array.
            object[] results = await this.InvokeTaskAsync("OrgAdminImpersonationAssignmentIfNotYet", new object[] {
                        o365Settings});
            // Casting object to bool unboxes: a null first element throws NullReferenceException
            // instead of giving false, and a boxed non-bool throws InvalidCastException.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<bool> O365UserHasMailbox(OrganizationO365Settings o365Settings, string userPrincipalName) {
            object[] results = await this.InvokeTaskAsync("O365UserHasMailbox", new object[] {
                        o365Settings,
                        userPrincipalName});
            // The same unboxing rule applies, so a missing result raises an exception and is never
            // read as false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<bool> CheckO365UserAvailability(OrganizationO365Settings o365Settings, string userPrincipalName) {
            // userPrincipalName is passed as given; no trimming or case change happens here.
            object[] results = await this.InvokeTaskAsync("CheckO365UserAvailability", new object[] {
                        o365Settings,
                        userPrincipalName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2342:UseGeneratedSecureTypeNameInDeserialization", Justification="Code is accepted as assembly is signed.")]
        public async Task<TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard> GetAzureRateCard(string currency, string region) {
            // currency and region are forwarded as plain strings with no validation in this
            // method.
            object[] results = await this.InvokeTaskAsync("GetAzureRateCard", new object[] {
                        currency,
                        region});
            // A null first element is returned as a null RateCard, not as an error.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard)(results[0]));
        }
    }
}
