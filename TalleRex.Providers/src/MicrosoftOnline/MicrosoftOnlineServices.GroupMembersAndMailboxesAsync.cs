/*
 * Exposes remote operations as awaitable methods on a partial proxy class: Office 365 group
 * membership, license listing, credential checks, and Exchange Online mailboxes and public
 * folders. Each method puts its parameters into an object array in declaration order and passes
 * it, with a fixed operation name, to the inherited InvokeTaskAsync. Methods that return a value
 * take the first element of the array that comes back and cast it to their declared type. The
 * methods with no return value ignore whatever InvokeTaskAsync returns. No method here reads the
 * result of another or needs another called first.
 */
using System;
using System.ServiceModel;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline
{
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {

        /// <summary>
        /// Completes when the awaited InvokeTaskAsync completes, and any exception it throws
        /// reaches the caller through the await.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveUserFromO365GroupAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account) {
            await this.InvokeTaskAsync("RemoveUserFromO365Group", new object[] {
                        orgSettings,
                        groupToSync,
                        account});
        }
        
        /// <summary>
        /// Takes the same arguments in the same order as RemoveUserFromO365GroupAsync and differs
        /// only in the operation name.
        /// </summary>
        public async System.Threading.Tasks.Task AddUserToO365GroupAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account) {
            await this.InvokeTaskAsync("AddUserToO365Group", new object[] {
                        orgSettings,
                        groupToSync,
                        account});
        }
        
        /// <summary>
        /// The single settings argument is still wrapped in an array, because InvokeTaskAsync takes
        /// its arguments as object[].
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MsolAccountLicense[]> GetAllAssignedLicensesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            object[] results = await this.InvokeTaskAsync("GetAllAssignedLicenses", new object[] {
                        settings});
            // The cast throws InvalidCastException if results[0] holds another type. A null
            // element gives a null array, not an empty one. An empty results array throws
            // IndexOutOfRangeException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolAccountLicense[])(results[0]));
        }
        
        /// <summary>
        /// The password is passed to InvokeTaskAsync as plain string data, exactly as the caller
        /// supplied it.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckAccountCredentialsAsync(string username, string password) {
            object[] results = await this.InvokeTaskAsync("CheckAccountCredentials", new object[] {
                        username,
                        password});
            // Unboxing to bool throws NullReferenceException when results[0] is null and
            // InvalidCastException when it holds a non-bool value. The method therefore returns
            // only true or false, or throws.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// This method and GetExchangeOnlinePublicFoldersAsync take only the credentials object,
        /// which goes through without being checked.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlineMailBoxes", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFolder[]> GetExchangeOnlinePublicFoldersAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            object[] results = await this.InvokeTaskAsync("GetExchangeOnlinePublicFolders", new object[] {
                        credentials});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFolder[])(results[0]));
        }
        
        /// <summary>
        /// mailboxName is passed through unchanged. Nothing checks it for null or empty before the
        /// call.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral> GetMailboxGeneralInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = await this.InvokeTaskAsync("GetMailboxGeneralInformation", new object[] {
                        credentials,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral)(results[0]));
        }
        
        /// <summary>
        /// Unlike the Set methods, creation returns the ResultObject found in results[0]. That
        /// value is null if the element is null.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateMailboxAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation) {
            object[] results = await this.InvokeTaskAsync("CreateMailbox", new object[] {
                        credentials,
                        mailboxName,
                        password,
                        generalInformation});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Nothing from the response is read here. Only an exception from InvokeTaskAsync tells the
        /// caller that the call failed.
        /// </summary>
        public async System.Threading.Tasks.Task SetMailboxGeneralInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation) {
            await this.InvokeTaskAsync("SetMailboxGeneralInformation", new object[] {
                        credentials,
                        mailboxName,
                        generalInformation});
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation> GetMailBoxContactInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = await this.InvokeTaskAsync("GetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation)(results[0]));
        }
        
        /// <summary>
        /// GetMailBoxContactInformationAsync returns this same contact-information type and this
        /// method accepts it, so a fetched object can be edited and sent back.
        /// </summary>
        public async System.Threading.Tasks.Task SetMailBoxContactInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contactInformation) {
            await this.InvokeTaskAsync("SetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName,
                        contactInformation});
        }
        
        /// <summary>
        /// Follows the same pattern as the other Set methods: three arguments in order, and no
        /// result is read.
        /// </summary>
        public async System.Threading.Tasks.Task SetMailBoxCustomAttributesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes) {
            await this.InvokeTaskAsync("SetMailBoxCustomAttributes", new object[] {
                        credentials,
                        mailboxName,
                        attributes});
        }
    }
}
